/*
 * Lists the objects a message bot depends on: the connection of its own database data source and,
 * for each message, every referenced file plus the connection of its external-files database
 * source. Results are yielded lazily, a null bot yields nothing, and repeated connections or files
 * are not merged.
 */
using RENLEREN.Core.Objects.Shared;
using System.Collections.Generic;
using System;
using RENLEREN.Core.Objects.MessageBots.Constants;
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Core.Objects.Shared.ObjectModels.DataSources;

namespace RENLEREN.Core.Objects.MessageBots.Services
{
    public class MessageBotDependenceFinder : IObjectDependenceFinder<MessageBot>
    {
        public IEnumerable<ObjectDependence> FindAll(MessageBot obj)
        {
            if (obj == null)
                yield break;

            // Database
            if (obj.DataSource?.DB is DataSourceDataBase dbDatasource)
            {
                yield return new ObjectDependence(dbDatasource.ConnectionId, KnownObjectTypes.Connection, dbDatasource.ConnectionName);
            }

            // Messages
            if (obj.Messages?.Count > 0)
            {
                foreach (MessageBotMessage message in obj.Messages)
                {
                    // Files
                    if (message.Files?.Count > 0)
                    {
                        foreach (var file in message.Files)
                        {
                            // The file's own type is reported as the dependency type.
                            yield return new ObjectDependence(file.UpgradeCode, file.Type, file.Name);
                        }
                    }

                    // External Files
                    if (message.ExternalFiles?.DataSource?.DB is DataSourceDataBase dbExternalDatasource)
                    {
                        yield return new ObjectDependence(dbExternalDatasource.ConnectionId, KnownObjectTypes.Connection, dbExternalDatasource.ConnectionName);
                    }
                }
            }
        }
    }
}
