using RENLEREN.Core.Objects.MessageBots.MessageProviders.Email;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.Email
{
    using MailKit.Net.Pop3;

    public partial class EmailPopReveicer : IEmailIncomingClient
    {
        /// <summary>
        /// Mail is fetched over POP3 with MailKit's client.
        /// </summary>
        private readonly Pop3Client client;
    }
}
