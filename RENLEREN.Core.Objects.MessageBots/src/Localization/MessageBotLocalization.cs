/*
 * Supplies the Portuguese text of user-facing validation and error messages for message bots. Each
 * method returns either a fixed sentence or a sentence with the given names and numbers inserted,
 * so callers get the wording by calling a method rather than by holding string literals. The class
 * keeps no state. MissingLocationCoordinates is the only member declared virtual, so a derived
 * class can replace just that text.
 */
namespace RENLEREN.Core.Objects.MessageBots.Localization
{
    public class MessageBotLocalization
    {
        public string NameMustBeSpecified()
        {
            return "O Nome precisa ser informado.";
        }

        public string AtLeastOneMessageMustBeSpecified()
        {
            return "Pelo menos uma mensagem deve ser informada.";
        }

        public string NoFirstMessages()
        {
            return "Mensagem inicial não informada";
        }

        /// <summary>
        /// An entry without a name is identified by the number the caller passes, because there is
        /// no name to show.
        /// </summary>
        public string ParameterWithNoName(int parameterNumber)
        {
            return $"Parâmetro de número {parameterNumber} sem nome.";
        }

        public string ParameterWithNoDescription(string parameterName)
        {
            return $"O parâmetro '{parameterName}' está sem descrição. Use a descrição para fornecer uma explicação detalhada sobre o uso parâmetro.";
        }

        public string MessageWithNoName(int messageNumber)
        {
            return $"Mensagem de número {messageNumber} sem nome.";
        }

        /// <summary>
        /// The text tells the user that a message's description may be used to build the subject of
        /// some message types.
        /// </summary>
        public string MessageWithNoDescription(string messageName)
        {
            return $"A mensagem '{messageName}' está sem descrição. O texto deste campo poderá ser usado para gerar o assunto de alguns tipos de mensagem.";
        }

        public string MessageTemplateIdMustBeSpecified(string messageName)
        {
            return $"O Id do template precisa ser informado na mensagem '{messageName}'.";
        }

        /// <summary>
        /// Lists the missing fields, separated by ", ", after the template id; e.g. id "welcome"
        /// with "name" and "date" ends in "não foram preenchidos: name, date", and with no fields
        /// the list part is empty.
        /// </summary>
        public string MessageTemplateFieldMissingException(string templateId, params string[] missingFields)
        {
            return $"O(s) seguinte(s) campo(s) do template de Id '{templateId}' não foram preenchidos: {string.Join(", ", missingFields)}";
        }

        public string MessageTemplateFieldValueMustBeSpecified(string messageName, string fieldName)
        {
            return $"O valor do campo de template '{fieldName}' da mensagem '{messageName}' precisa ser informado.";
        }

        public string MessageLatitudeMustBeSpecified(string messageName)
        {
            return $"A Latitude precisa ser informada na mensagem '{messageName}'.";
        }

        public string MessageLongitudeMustBeSpecified(string messageName)
        {
            return $"A Longitude precisa ser informada na mensagem '{messageName}'.";
        }

        public string MessageTextMustBeSpecified(string messageName)
        {
            return $"O texto da mensagem '{messageName}' precisa ser informado.";
        }

        public string AttachmentCouldNotBeCreated()
        {
            return "Não foi possível criar o arquivo de anexo.";
        }

        /// <summary>
        /// The object type is quoted as given; e.g. "X" reads "O tipo de objeto 'X' não é
        /// suportado."
        /// </summary>
        public string NotSupportedObjectType(string objectType)
        {
            return $"O tipo de objeto '{objectType}' não é suportado.";
        }

        public string ReferencedObjectUpgradeCodeForFilesMustBeSpecified()
        {
            return $"O Código de Atualização do objeto referenciado para geração de arquivos precisa ser informado.";
        }

        public string ReferencedObjectTypeForFilesMustBeSpecified()
        {
            return $"O Tipo do objeto referenciado para geração de arquivos precisa ser informado.";
        }

        /// <summary>
        /// Appends the invalid name after a colon, unquoted.
        /// </summary>
        public string InvalidParameterNameOnReferencedObjectParameterNameForFiles(string name)
        {
            return $"O nome do parâmetro do objeto referenciado para geração de arquivos é inválido: {name}";
        }

        public string ExternalFileUrlMustBeSpecified()
        {
            return $"A URL do arquivo externo precisa ser informada.";
        }

        public virtual string MissingLocationCoordinates()
        {
            return "Latitude e/ou Longitude não foram informados em mensagem do tipo 'Localizalização'.";
        }
    }
}
