/*
 * Empty class with only a parameterless constructor and no stored members.
 */
namespace QuasaLio.BusinessLayer.Entity.DatabaseEntity
{
    using global::SQLite;

    public class CodeTypeSystem
    {
        public CodeTypeSystem()
        {
        }
    }
}
