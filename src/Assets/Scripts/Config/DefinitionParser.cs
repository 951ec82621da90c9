using System;
using System.Collections;
using System.Xml;
using UnityEngine;

/// <summary>
/// References the object definitions that are stored in a Configuration(typically referring to a xml document).
/// <br/>The defintion may contain:
/// <br/>OBJECT
/// <br/>- attributes
/// <br/>- child objects
/// <br/>- levels
/// </summary>
public class DefinitionParser
{
    // Constants declaration

    /// <summary>
    /// 用于标识某个Object在XML文件中的key,就是<object name=""></object>
    /// </summary>
    protected static string OBJECT_ELEMENT = "object";
    /// <summary>
    /// 某个属性的中文标识
    /// </summary>
    private static string ATTRIBUTE_ELEMENT = "attribute";


    /// <summary>
    /// Member variable reference for the name of the object.
    /// </summary>
    string name;

    int id;

    /// <summary>
    /// Hashtable of of attributes key,value pairs for the object.
    /// </summary>
    Hashtable attributeMap;

    /// <summary>
    /// Hashtable of child objects.
    /// </summary>
    Hashtable childObjectMap;

    /// <summary>
    /// ArrayList of level references for the object which contain one more more attributes relavant to the level
    /// </summary>
    ArrayList levelArray;


    Hashtable waveLevelArray;

    /// <summary>
    /// Construct a new DefinitionParser. 默认构造函数
    /// </summary>
    public DefinitionParser()
    {
    }

    /// <summary>
    /// Construct a new DefinitionParser specifying the XML object definition node.初始化构造函数
    /// </summary>
    /// <param name='node'>
    /// Node object that specifies the definition of the object.
    /// </param>
    public DefinitionParser(XmlNode node)
    {
        // The name attribute is required. The assertion below also rejects an empty name.
        name = node.Attributes.GetNamedItem("name").Value;

        // The id attribute is optional, and -1 marks an object that has none. A non-numeric id
        // makes int.Parse throw a FormatException.
        if (node.Attributes.GetNamedItem("id") != null)
        {
            id = int.Parse(node.Attributes.GetNamedItem("id").Value);
        }
        else
        {
            id = -1;
        }

        Assertion.Assert(!Utils.IsEmpty(name), "The name of the object must not be null.");
        // These collections must exist before the child loop, because the Parse methods add into
        // them. childObjectMap is left null until the first nested object appears.
        attributeMap = new Hashtable();
        levelArray = new ArrayList();

        waveLevelArray = new Hashtable();

        XmlNodeList attributeList = node.ChildNodes;
        // Children are dispatched by element name, and any other node is skipped. Levels are
        // appended in document order, so a level's index in levelArray is its position among the
        // level elements, not its name.
        foreach (XmlNode child in attributeList)
        {
            if (OBJECT_ELEMENT.Equals(child.Name))
            {
                // A nested object element is parsed recursively into its own DefinitionParser.
                ParseChildObject(child);
            }
            else if (ATTRIBUTE_ELEMENT.Equals(child.Name))
            {
                ParseAttribute(child);
            }
            else if ("level".Equals(child.Name))
            {
                ParseLevel(child);
            }
            else if ("wave".Equals(child.Name))
            {
                // Waves are keyed by their name attribute, and Hashtable.Add throws an
                // ArgumentException on a repeated wave name.
                ParseWaveLevel(child);
            }
        }
    }

    /// <summary>
    /// Parses an object definition from the given XML text.
    /// </summary>
    public DefinitionParser ParseObject(string xmlText)
    {
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, LoadXml does not fetch external DTDs or entities named in the text.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(xmlText);
        XmlNode _loadedNode = xmlDoc.DocumentElement;
        // Only a document whose root element is an object element is accepted.
        Assertion.Assert(OBJECT_ELEMENT.Equals(_loadedNode.Name), "The root element must be '" + OBJECT_ELEMENT + "'.");

        return new DefinitionParser(_loadedNode);
    }

    /// <summary>
    /// An Object may have 0 or more level objects each hosting its own set of attribute values.
    /// These level objects are defined as well in object XML documents through the level element.
    /// Each level element may consist of a set of attributes.
    /// </summary>
    /// <example>
    ///<code>
    /// <level name="1">
    ///		<attribute name="hp">300</attribute>
    ///		<attribute name="sightDistance">10</attribute>
    ///		<attribute name="moveSpeed">1</attribute>
    ///	</level>
    ///	<level name="2">
    ///		<attribute name="hp">400</attribute>
    ///		<attribute name="sightDistance">11</attribute>
    ///		<attribute name="moveSpeed">1.5</attribute>
    ///	</level>
    /// </code>
    /// </example>
    /// <param name='node'>
    /// Node.
    /// </param>
    private void ParseLevel(XmlNode node)
    {
        // Callers index levelArray from zero, so the first level element in the file is level 1 at
        // index 0.
        ObjectLevelDefinition def = new ObjectLevelDefinition(node);
        levelArray.Add(def);
    }

    private void ParseWaveLevel(XmlNode node)
    {
        WaveLevelDefinition def = new WaveLevelDefinition(node);
        waveLevelArray.Add(def.WaveName, def);
    }

    /// <summary>
    /// Parses the attribute.
    /// </summary>
    /// <param name='node'>
    /// Node.
    /// </param>
    private void ParseAttribute(XmlNode node)
    {
        // The value is read from the element's value attribute, not from its inner text.
        Assertion.Assert(ATTRIBUTE_ELEMENT.Equals(node.Name), "The specified node must be an '" + ATTRIBUTE_ELEMENT + "' node.");

        XmlAttributeCollection attributes = node.Attributes;
        string name = attributes.GetNamedItem("name").Value;
        Assertion.Assert(!Utils.IsEmpty(name), "name must not be null or empty.");
        string thisvalue = attributes.GetNamedItem("value").Value;
        Assertion.Assert(!Utils.IsEmpty(thisvalue), "value must not be null or empty.");
        // A repeated attribute name within one object makes Hashtable.Add throw an
        // ArgumentException.
        attributeMap.Add(name, thisvalue);
    }

    private void ParseChildObject(XmlNode node)
    {

        // The map is created lazily, so an object without nested objects keeps it null.
        if (childObjectMap == null)
        {
            childObjectMap = new Hashtable();
        }

        DefinitionParser childDefParser = new DefinitionParser(node);
        // Children are keyed by name, and two nested objects with the same name throw an
        // ArgumentException. Each child is stored as a Definition, not as a parser.
        childObjectMap.Add(childDefParser.GetName(), ConvertToDefinition(childDefParser));
    }

    /// <summary>
    /// Converts the parser object by copying necessary attributes to a Definition object.
    /// </summary>
    /// <returns>
    /// The parser to definition.
    /// </returns>
    /// <param name='defParser'>
    /// Def parser.
    /// </param>
    protected Definition ConvertToDefinition(DefinitionParser defParser)
    {
        Definition definition = new Definition();
        definition.Id = defParser.GetId();
        definition.Key = defParser.GetName();
        definition.AttributeMap = defParser.GetAttributeMap();
        // ChildObjectMap is null for an object that has no nested objects.
        definition.ChildObjectMap = defParser.ChildObjectMap();
        definition.LevelArray = defParser.GetLevelArray();
        
        definition.WaveArray = defParser.GetWaveLevelArray();

        return definition;
    }

    /// <summary>
    /// Gets the id of the Object Definition.
    /// </summary>
    /// <returns>
    /// The id.
    /// </returns>
    public int GetId()
    {
        return id;
    }

    /// <summary>
    /// Gets the name of the Object Definition.
    /// </summary>
    /// <returns>
    /// The name.
    /// </returns>
    public string GetName()
    {
        // Object elements must contain a name attribute.
        return name;
    }

    /// <summary>
    /// Gets the total number of child objects that this object definition may contain.
    /// </summary>
    /// <returns>
    /// The total children.
    /// </returns>
    public int GetTotalChildren()
    {
        // A null map counts as zero children.
        return childObjectMap == null ? 0 : childObjectMap.Count;
    }

    /// <summary>
    /// Gets the attribute map.
    /// </summary>
    /// <returns>
    /// The attribute map.
    /// </returns>
    public Hashtable GetAttributeMap()
    {
        return attributeMap;
    }

    /// <summary>
    /// Gets the child object map.
    /// </summary>
    /// <returns>
    /// The child object map.
    /// </returns>
    public Hashtable GetChildObjectMap()
    {
        return childObjectMap;
    }

    /// <summary>
    /// Gets the level array.
    /// </summary>
    /// <returns>
    /// The level array.
    /// </returns>
    public ArrayList GetLevelArray()
    {
        // This is non-null after the XmlNode constructor, but the parameterless constructor leaves
        // it null.
        Assertion.Assert(levelArray != null, "Level Array was not found.");
        return levelArray;
    }

    /// <summary>
    /// Gets the level array.
    /// </summary>
    /// <returns>
    /// The level array.
    /// </returns>
    public Hashtable GetWaveLevelArray()
    {
        Assertion.Assert(waveLevelArray != null, "Level Array was not found.");
        return waveLevelArray;
    }

    /// <summary>
    /// Gets all of the attribute key names found in the object definition.
    /// </summary>
    /// <returns>
    /// The attribute keys.
    /// </returns>
    public ArrayList GetAttributeKeys()
    {
        // This is a snapshot of the keys in Hashtable order, which need not match document order.
        ArrayList keyList = new ArrayList(attributeMap.Keys);
        return keyList;
    }

    /// <summary>
    /// Gets the value of the specified attribute in the object definition.
    /// </summary>
    /// <returns>
    /// The attribute value.
    /// </returns>
    /// <param name='name'>
    /// attribute name string to check against those stored in the object definition.
    /// </param>
    public string GetAttributeValue(string name)
    {
        // The Hashtable indexer returns null for an unknown name, and the assertion reports that
        // case.
        string returnvalue = (string)attributeMap[name];
        Assertion.Assert(returnvalue != null, "Value for the specified attribute ," + name + " was not found.");
        return returnvalue;
    }

    /// <summary>
    /// Determines whether the attribute map of the definition has a specified attribute.
    /// </summary>
    /// <returns>
    /// <c>true</c> if has attribute; , <c>false</c>.
    /// </returns>
    /// <param name='name'>
    /// Name.
    /// </param>
    public bool HasAttribute(string name)
    {
        // ParseAttribute never stores a null value, so this is true exactly when the name was
        // parsed.
        return (! (attributeMap[name] == null));
    }

    /// <summary>
    /// Childs the object map.
    /// </summary>
    /// <returns>
    /// The object map.
    /// </returns>
    public Hashtable ChildObjectMap()
    {
        return childObjectMap;
    }

    /// <summary>
    /// This is a debug dump of levels, attributes and nested objects, written to the Unity log.
    /// </summary>
    public void VerifyCheck()
    {
        Debug.Log("===== level array =====");
        if (levelArray != null)
        {
            Debug.Log("level array size = " + levelArray.Count);
            for (int i = 0; i < levelArray.Count; i++)
            {
                ObjectLevelDefinition levelDef = levelArray[i] as ObjectLevelDefinition;
                Debug.Log("level array : " + i);
                levelDef.VerifyCheck();
            }
        }
       

        Debug.Log("===== attribute map =====");
        if (attributeMap != null)
        {
            Debug.Log("attributeMap size = " + attributeMap.Keys.Count);
            foreach (string key in attributeMap.Keys)
            {
                Debug.Log("attributemap key " + key + ", value " + attributeMap[key]);
            }
        }
        
        Debug.Log("===== child object =====");
        if (childObjectMap != null)
        {
            Debug.Log("childobject size = " + childObjectMap.Count);
            foreach (string key in childObjectMap.Keys)
            {
                Debug.Log("childobject key " + key + " verify call");
                Definition childDef = (Definition)childObjectMap[key];
                // The nested parser is rebuilt from the Definition fields only. Its id, name and
                // wave map stay unset, so the recursive dump covers levels, attributes and
                // children.
                DefinitionParser defParser = new DefinitionParser { attributeMap = childDef.AttributeMap, childObjectMap = childDef.ChildObjectMap, levelArray = childDef.LevelArray };
                defParser.VerifyCheck();
                Debug.Log("childobject key " + key + " verify end");
            }
        }
        
    }
}
