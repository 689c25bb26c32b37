/*
 * Editable value object holding the logon user and password as plain strings; both are yielded as
 * atomic values, the password included.
 */
using System.Collections.Generic;
using RENLEREN.Core.BuildingBlocks.Domain.Models;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email.ObjectModels
{
    public class EmailLogon : ValueObject
    {
        public EmailLogon()
        {
        }

        /// <summary>
        /// Stores both values as given, with no checks.
        /// </summary>
        public EmailLogon(string user, string pwd)
        {
            this.User = user;
            this.Pwd = pwd;
        }

        public string User { get; set; }
        public string Pwd { get; set; }

        protected override IEnumerable<object> GetAtomicValues()
        {
            yield return this.User;
            yield return this.Pwd;
        }
    }
}
