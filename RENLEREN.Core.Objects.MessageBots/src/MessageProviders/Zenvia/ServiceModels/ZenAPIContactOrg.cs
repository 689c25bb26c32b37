/*
 * Holds a contact's organization: company, department and job title.
 */
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    public class ZenAPIContactOrg
    {
        public string Company { get; set; }

        public string Department { get; set; }

        public string Title { get; set; }
    }
}
