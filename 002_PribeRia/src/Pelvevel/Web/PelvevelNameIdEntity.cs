/*
 * Holds an id and a value for one entity, both set by the constructor.
 */
namespace PribeRia.Pelvevel.Web
{
    public class PelvevelNameIdEntity
    {
        public string value;
        public string id;

        /// <summary>
        /// Arguments come as id then name, and the name is stored in value.
        /// </summary>
        public PelvevelNameIdEntity(string eid, string ename)
        {
            value = ename;
            id = eid;

        }
    }
}
