/*
 * A parsed config entry: its key, id, attribute and child tables, levels and waves; attribute
 * reads return null for a missing name.
 */
using System.Collections;

namespace ixrinia.belrivik.Data
{
    public class Definition
    {
        public int Id { get; set; }

        public string Key { get; set; }

        public Hashtable AttributeMap { get; set; }

        public Hashtable ChildObjectMap { get; set; }

        public ArrayList LevelArray { get; set; }

        public Hashtable WaveArray { get; set; }

        public Definition()
        {
        }

        /// <summary>
        /// Only AttributeMap is created; ChildObjectMap, LevelArray and WaveArray stay null, and
        /// the parameterless constructor leaves all of them null.
        /// </summary>
        public Definition(string key)
        {
            Key = key;
            AttributeMap = new Hashtable();
        }

        public string GetAttributeValue(string name)
        {
            return (string)AttributeMap[name];
        }

        public bool HasAttribute(string name)
        {
            return AttributeMap[name] != null;
        }
    }
}
