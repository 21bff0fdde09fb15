// Stand-in for System.Data.OracleClient, which Debian's Mono lacks. It only carries a statement and its
// parameters to the report service's client: nothing here connects to Oracle.
using System.Collections.Generic;

namespace System.Data.OracleClient
{
    public enum OracleType
    {
        NVarChar
    }

    public class OracleConnection
    {
        public OracleConnection(string connectionString)
        {
        }

        public OracleCommand CreateCommand()
        {
            return new OracleCommand();
        }
    }

    public class OracleCommand
    {
        public string CommandText { get; set; }
        public OracleParameterCollection Parameters { get; } = new OracleParameterCollection();
    }

    public class OracleParameterCollection : List<OracleParameter>
    {
        public OracleParameter Add(string parameterName, OracleType type)
        {
            var parameter = new OracleParameter { ParameterName = parameterName };
            Add(parameter);
            return parameter;
        }
    }

    public class OracleParameter
    {
        public string ParameterName { get; set; }
        public object Value { get; set; }
    }
}
