/*
 * Holds a visitor's full name and, separately, first and last name.
 */
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    public class ZenAPIVisitorServiceModel
    {
        public string Name { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
