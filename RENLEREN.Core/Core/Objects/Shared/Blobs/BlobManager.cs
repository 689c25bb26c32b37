/*
 * Reads and writes blobs with SQL commands created by the connection context, so they run on its
 * connection and join the transaction it holds. SetBlob hashes the content with the provider's
 * SHA1, inserts the blob only when that hash is absent, and returns a BlobInfo.
 * CreateBlobReference adds a row that points at a hash under a new Guid. GetBlob looks a blob up
 * by its hash, and GetBlobByReference joins a reference to its blob. Both map the first row
 * through ReadBlob.
 */
using System.Data.Common;
using RENLEREN.Core.BuildingBlocks.Infrastructure;
using RENLEREN.Core.Objects.Shared.Media;
using RENLEREN.Extensions.Data;

namespace RENLEREN.Core.Objects.Shared.Blobs
{
    /// <summary>
    /// Blob store over the tables core.blobs and core.blobreferences (see Backend/schema.sql), through the given connection context.
    /// </summary>
    public class BlobManager : IBlobManager
    {
        private readonly IConnectionContext connectionContext;
        private readonly IHashProvider hashProvider;

        public BlobManager(IConnectionContext connectionContext, IHashProvider hashProvider)
        {
            Guard.Argument(connectionContext, nameof(connectionContext)).Against.Null();
            Guard.Argument(hashProvider, nameof(hashProvider)).Against.Null();

            this.connectionContext = connectionContext;
            this.hashProvider = hashProvider;
        }

        public BlobInfo GetBlob(BlobHash hash)
        {
            Guard.Argument(hash, nameof(hash)).Against.Null();

            using (DbCommand cmd = this.connectionContext.CreateCommand())
            {
                cmd.CommandText = "SELECT hash, mimetype, content FROM core.blobs WHERE hash = @hash";
                // The hash value is already lowercase, so this lookup matches rows stored by
                // SetBlob, which also uses the lowercased hash.
                cmd.AddParameter("@hash", hash.Value);

                return ReadBlob(cmd);
            }
        }

        public BlobInfo GetBlobByReference(BlobReferenceId id)
        {
            using (DbCommand cmd = this.connectionContext.CreateCommand())
            {
                // The MIME type comes from the reference row, not the blob row, so the same
                // content can be returned under a different type for each reference.
                cmd.CommandText =
                    "SELECT b.hash, r.mimetype, b.content FROM core.blobreferences r " +
                    "JOIN core.blobs b ON b.hash = r.hash WHERE r.id = @id";
                cmd.AddParameter("@id", id.Value);

                return ReadBlob(cmd);
            }
        }

        public BlobInfo SetBlob(MimeType mimeType, byte[] content)
        {
            Guard.Argument(mimeType, nameof(mimeType)).Against.Null();
            Guard.Argument(content, nameof(content)).Against.Null();

            // The provider's hash string passes through BlobHash, which lowercases it and rejects
            // any string that is blank or not 40 characters long.
            var hash = new BlobHash(this.hashProvider.SHA1(content));

            using (DbCommand cmd = this.connectionContext.CreateCommand())
            {
                // The same content is stored once; a second SetBlob of it inserts nothing.
                cmd.CommandText =
                    "INSERT INTO core.blobs (hash, mimetype, content) SELECT @hash, @mimetype, @content " +
                    "WHERE NOT EXISTS (SELECT 1 FROM core.blobs WHERE hash = @hash)";
                cmd.AddParameter("@hash", hash.Value)
                   .AddParameter("@mimetype", mimeType.ToString())
                   .AddParameter("@content", content);

                cmd.ExecuteNonQuery();
            }

            // The returned BlobInfo carries the caller's MIME type even when an earlier row with
            // the same hash kept a different type.
            return new BlobInfo(hash, mimeType, content);
        }

        public string CreateBlobReference(BlobHash hash, MimeType mimeType, string referenceName)
        {
            Guard.Argument(hash, nameof(hash)).Against.Null();
            Guard.Argument(mimeType, nameof(mimeType)).Against.Null();

            // The id is generated here, not by the database. It is returned in the "D" form: 32
            // hex digits in hyphenated groups of 8-4-4-4-12.
            var id = Guid.NewGuid();

            using (DbCommand cmd = this.connectionContext.CreateCommand())
            {
                cmd.CommandText =
                    "INSERT INTO core.blobreferences (id, hash, mimetype, name, created) " +
                    "VALUES (@id, @hash, @mimetype, @name, @created)";
                cmd.AddParameter("@id", id)
                   .AddParameter("@hash", hash.Value)
                   .AddParameter("@mimetype", mimeType.ToString())
                   .AddParameter("@name", referenceName)
                   .AddParameter("@created", DateTime.UtcNow);

                cmd.ExecuteNonQuery();
            }

            return id.ToString("D");
        }

        private static BlobInfo ReadBlob(DbCommand cmd)
        {
            using (var reader = cmd.ExecuteReader())
            {
                // Only the first row is read. When there is no row the method returns null, and
                // GetBlob and GetBlobByReference pass that null on.
                if (!reader.Read())
                    return null;

                return new BlobInfo(
                    new BlobHash(reader.GetValue<string>("hash")),
                    MimeType.ParseOrDefault(reader.GetValue<string>("mimetype")),
                    reader.GetValue<byte[]>("content"));
            }
        }
    }
}
