/*
 * Builds the attachment list for the context's current message from two sources. Each file
 * reference on the message is resolved through the file provider according to its object type, and
 * its content is copied into the blob store. External files come either from one absolute URL or
 * from rows of a SQL query, where placeholder values in each row supply the URL, name and MIME
 * type. The SQL is first rewritten with the context's marks, and its execution is reported back to
 * the context as an event. Static files appear first in the result, in their declared order,
 * followed by external ones.
 */
using RENLEREN.Core.Objects.MessageBots.Constants;
using RENLEREN.Core.Objects.MessageBots.Localization;
using RENLEREN.Core.Objects.Shared;
using RENLEREN.Core.Objects.Shared.Blobs;
using RENLEREN.Core.Objects.Shared.Data;
using RENLEREN.Core.Objects.Shared.Events;
using RENLEREN.Core.Objects.Shared.Files;
using RENLEREN.Core.Objects.Shared.Media;
using RENLEREN.Core.Objects.Shared.ObjectModels.DataSources;
using RENLEREN.Core.Objects.Shared.PlaceHolders;
using RENLEREN.Core.Objects.Shared.Sql.Parsers;
using RENLEREN.Extensions.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RENLEREN.Core.Objects.MessageBots.Services
{
    public class MessageBotAttachmentGenerator : IMessageBotAttachmentGenerator
    {
        private readonly IMessageBotFileProvider messageBotFileProvider;
        private readonly ISqlParserBuilderFactory sqlParserBuilderFactory;
        private readonly IDbConnectionContextProvider dbConnectionContextProvider;
        private readonly IDbDataManagerFactory dataProviderFactory;
        private readonly IBlobManager blobStore;
        private readonly MessageBotLocalization localization;

        public MessageBotAttachmentGenerator(
            IMessageBotFileProvider messageBotFileProvider,
            ISqlParserBuilderFactory sqlParserBuilderFactory,
            IDbConnectionContextProvider dbConnectionContextProvider,
            IDbDataManagerFactory dataProviderFactory,
            IBlobManager blobStore,
            MessageBotLocalization localization)
        {
            this.messageBotFileProvider = messageBotFileProvider;
            this.sqlParserBuilderFactory = sqlParserBuilderFactory;
            this.dbConnectionContextProvider = dbConnectionContextProvider;
            this.dataProviderFactory = dataProviderFactory;
            this.blobStore = blobStore;
            this.localization = localization;
        }

        /// <summary>
        /// Reads only context.Message, so the caller must already have moved the context to the
        /// message being processed. Returns an empty list when the message has neither files nor
        /// external files.
        /// </summary>
        public async Task<IEnumerable<MessageAttachmentPrototype>> GenerateAsync(MessageBotContext context, CancellationToken cancellationToken)
        {
            Guard.Argument(context, nameof(context)).Against.Null();

            #region Implementation

            var attachments = new List<MessageAttachmentPrototype>();
            var message = context.Message;

            // Static files
            if (message.Files != null)
            {
                foreach (var fileReference in message.Files)
                {
                    var fileInstances = new List<IFileInstance>();

                    // Consulta Grid Excel
                    if (KnownObjectTypes.Grid == fileReference.Type)
                    {
                        // When the "format" option is absent, format stays null and the CSV branch
                        // is taken. The match ignores case, so "excel" or "EXCEL" both select the
                        // Excel export, while "csv" or any other value falls back to CSV.
                        fileReference.Options.TryGetValue("format", out var format);
                        if ("Excel".Equals(format, StringComparison.InvariantCultureIgnoreCase))
                            fileInstances.Add(await this.messageBotFileProvider.GetConsultaExcelAsync(fileReference.UpgradeCode, fileReference.Parameters));
                        else
                            fileInstances.Add(await this.messageBotFileProvider.GetConsultaCSVAsync(fileReference.UpgradeCode, fileReference.Parameters));
                    }

                    // Consulta RPT
                    else if (KnownObjectTypes.RPT == fileReference.Type)
                    {
                        fileInstances.Add(await this.messageBotFileProvider.GetRPTExportAsync(fileReference.UpgradeCode, fileReference.Parameters));
                    }

                    // FileExtractor
                    else if (KnownObjectTypes.FileExtractor == fileReference.Type)
                    {
                        // An extractor can produce several files, hence AddRange where the other
                        // branches add exactly one.
                        fileInstances.AddRange(await this.messageBotFileProvider.GetFromExtractorAsync(fileReference.UpgradeCode, fileReference.Parameters));
                    }
                    else
                    {
                        // An unknown type aborts the whole generation, and attachments gathered
                        // for earlier references are not returned.
                        throw new NotSupportedException(this.localization.NotSupportedObjectType(fileReference.Type));
                    }

                    // Store file on BlobStore
                    foreach (var fileInstance in fileInstances)
                    {
                        BlobInfo blobInfo;
                        // The whole file is buffered in memory because SetBlob takes a byte array
                        // rather than a stream.
                        using (var inputStream = fileInstance.CreateStream())
                        using (var memory = new System.IO.MemoryStream())
                        {
                            inputStream.CopyTo(memory);
                            blobInfo = this.blobStore.SetBlob(fileInstance.MimeType, memory.ToArray());
                        }
                        // The reference is built from the stored blob's hash, and its description
                        // is prefixed with the file name.
                        var blobRef = this.blobStore.CreateBlobReference(blobInfo.Hash, fileInstance.MimeType, "MessageBot - FileName: " + fileInstance.Name);
                        // The attachment points at the blob reference URI, not at the provider's
                        // original file, so it remains readable after the file instance is
                        // disposed.
                        attachments.Add(new MessageAttachmentPrototype(BlobReferenceResourceName.CreateUri(blobRef), fileInstance.MimeType, fileInstance.Name));
                        if (fileInstance is IDisposable disposable) disposable.Dispose();
                    }
                }
            }

            // From External Sources
            var external = message.ExternalFiles;
            if (external != null)
            {
                // A missing DataSource leaves dbDataSource null, which sends control to the
                // literal-URL branch below.
                var dbDataSource = external.DataSource?.DB;

                // Both a DB source and its SQL are required. Otherwise external.Url is treated as
                // a literal address rather than a placeholder name.
                if (dbDataSource != null && dbDataSource.Sql != null)
                {
                    // Sets external files
                    var sql = dbDataSource.Sql.Text;
                    // Pre-execution conditions and evaluated placeholders come from context.Marks.
                    // The rewritten text is both executed and recorded in the event.
                    sql = this.sqlParserBuilderFactory.Create()
                                                      .UsePreExecutionConditions(context.Marks)
                                                      .UseEvaluator(context.Marks, true)
                                                      .Build()
                                                      .Parse(sql);

                    var connectionCtx = this.dbConnectionContextProvider.Get(dbDataSource.ConnectionId);
                    using (var dataProvider = this.dataProviderFactory.Create(connectionCtx))
                    using (var cmd = connectionCtx.CreateCommand())
                    {
                        // Materialized once, so the same rows feed the event and the attachment
                        // loop.
                        var rows = dataProvider.SelectAll(sql).ToList();

                        // Diagnostics
                        var diagnostics = dataProvider.GetDiagnostics();
                        // The event carries the rewritten SQL, the elapsed time and the rows that
                        // were read.
                        context.AddEvent(new SqlCommandExecutedEvent("Comando SQL da Fonte de Dados dos Arquivos Externos do Bot de Mensagens Executado", context.UserName, context.MessageBot.DisplayName, context.UpgradeCode, dbDataSource.ConnectionId, sql, diagnostics.ElapsedTime, rows));

                        // Add attachment rows to builder
                        foreach (var row in rows)
                        {
                            // A fresh builder per row keeps one row's values from carrying into
                            // the next.
                            var builder = new PlaceHolderCollectionBuilder();
                            builder.SetDataSource(external.DataSource, row);
                            var collection = builder.Build();
                            // Here Url, Name and MimeType are placeholder keys looked up in the
                            // row, not values. Rows without a URL value are skipped, while a
                            // missing name or MIME stays null.
                            if (collection.TryGetValue(external.Url, out string url))
                            {
                                collection.TryGetValue(external.Name, out string name);
                                collection.TryGetValue(external.MimeType, out string mime);
                                // new Uri throws for a relative or malformed URL, which ends the
                                // whole generation.
                                attachments.Add(new MessageAttachmentPrototype(new Uri(url), MimeType.ParseOrDefault(mime), name));
                            }
                        }
                    }
                }
                else if (Uri.TryCreate(external.Url, UriKind.Absolute, out var url))
                {
                    var name = external.Name;
                    var mime = external.MimeType;
                    attachments.Add(new MessageAttachmentPrototype(url, MimeType.ParseOrDefault(mime), name));
                }
            }

            #endregion Implementation

            return attachments;
        }
    }
}
