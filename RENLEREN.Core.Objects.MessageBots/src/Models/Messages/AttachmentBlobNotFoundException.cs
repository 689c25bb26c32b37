/*
 * Exception for an attachment blob that is not found by its hash. The private constructor makes
 * Create, which puts the hash in the text, the only way to build one.
 */
using System;
namespace RENLEREN.Core.Objects.MessageBots.Models.Messages
{
    public class AttachmentBlobNotFoundException : Exception
    {
        private AttachmentBlobNotFoundException(string message) : base(message) { }

        public static AttachmentBlobNotFoundException Create(string hash)
        {
            var message = $"Arquivo com hash '{hash}' não encontrado.";

            return new AttachmentBlobNotFoundException(message);
        }
    }
}
