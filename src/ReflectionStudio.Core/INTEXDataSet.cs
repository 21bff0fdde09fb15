using System.Data;

namespace ReflectionStudio.Core.Database
{
    /// <summary>
    /// The screens' data set: the tables of a query are merged into it.
    /// </summary>
    public class INTEXDataSet : DataSet
    {
        public INTEXDataSet()
        {
            // Starts with an empty ABPOS table, so ABPOS is not null after construction.
            Tables.Add("ABPOS");
        }

        public DataTable ABPOS => Tables["ABPOS"];
    }
}
