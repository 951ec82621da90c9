using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ixrinia.belrivik.Data
{
    public class Configuration : MonoBehaviour
    {
        protected ConfigType configType;

        public TextAsset DefinitionXMLName { get; set; }

        public bool DefinitionsLoaded { get; set; }

        public DefinitionParser DefParser { get; private set; }

        protected void ParseDefinitions()
        {
            DefParser = new DefinitionParser().ParseObject(DefinitionXMLName.text);
        }

        public Definition GetDefinitionByInternalKey(string key)
        {
            ArrayList keyPath = new ArrayList();
            keyPath.Add(key);
            return GetDefinitionByKeyPath(keyPath);
        }

        // Walks down the child objects by the keys of the path, e.g. ("level001", "level_setting").
        public Definition GetDefinitionByKeyPath(ArrayList keyPath)
        {
            Hashtable childMap = DefParser.GetChildObjectMap();
            Definition definition = null;
            foreach (string key in keyPath)
            {
                definition = childMap == null ? null : (Definition)childMap[key];
                Assertion.Assert(definition != null, "Definition " + key + " was not found.");
                childMap = definition.ChildObjectMap;
            }
            return definition;
        }

        // Gets the given level of a definition; a level it does not hold (-1: locked) has LevelNum "-1" and no attributes.
        public ObjectLevelDefinition GetSpecificLevel(string key, int level)
        {
            Definition definition = GetDefinitionByInternalKey(key);
            foreach (ObjectLevelDefinition levelDef in definition.LevelArray)
            {
                if (levelDef.LevelNum == level.ToString())
                {
                    return levelDef;
                }
            }
            return new ObjectLevelDefinition("-1");
        }

        // Gets the child definitions whose attributes match every given pair (all children for an empty map), in the order of their ids.
        public ArrayList filterByAttributeMap(Dictionary<string, string> attributeMap)
        {
            ArrayList result = new ArrayList();
            foreach (Definition definition in DefParser.GetChildObjectMap().Values)
            {
                bool match = true;
                foreach (KeyValuePair<string, string> pair in attributeMap)
                {
                    match = match && pair.Value.Equals(definition.AttributeMap[pair.Key]);
                }
                if (match)
                {
                    result.Add(definition);
                }
            }
            result.Sort(Comparer<Definition>.Create((a, b) => a.Id.CompareTo(b.Id)));
            return result;
        }
    }
}
