/*
 * Zenvia SMS encoding options; AUTO is zero, so it is the default value.
 */
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ObjectModels {
	public enum ZenviaSMSEncodingStrategy {
		AUTO,
		MORE_CHARACTER_SUPPORT, 
		MORE_CHARACTERS_PER_MESSAGE,
	}

}
