/*
 * Each AddParameter overload calls CreateParameter, which creates the parameter, names it, stores
 * the value and adds it to the command's Parameters. The overload then sets the DbType or Size it
 * was given and returns the same command, so calls can be chained.
 */
using System.Data;
using System.Data.Common;

namespace RENLEREN.Extensions.Data
{
    /// <summary>
    /// Adds parameters to a command fluently; a null value is sent as DBNull.
    /// </summary>
    public static class DbCommandExtensions
    {
        public static DbCommand AddParameter(this DbCommand command, string name, object value)
        {
            CreateParameter(command, name, value);
            return command;
        }

        public static DbCommand AddParameter(this DbCommand command, string name, object value, DbType dbType)
        {
            CreateParameter(command, name, value).DbType = dbType;
            return command;
        }

        public static DbCommand AddParameter(this DbCommand command, string name, object value, int size)
        {
            CreateParameter(command, name, value).Size = size;
            return command;
        }

        private static DbParameter CreateParameter(DbCommand command, string name, object value)
        {
            Guard.Argument(command, nameof(command)).Against.Null();
            Guard.Argument(name, nameof(name)).Against.NullOrWhiteSpace();

            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            // A null argument becomes DBNull.Value, the ADO.NET value for SQL NULL.
            parameter.Value = value ?? DBNull.Value;
            // The parameter is already in the collection when the overloads set DbType or Size on
            // the returned object.
            command.Parameters.Add(parameter);

            return parameter;
        }
    }
}
