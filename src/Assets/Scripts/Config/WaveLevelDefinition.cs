using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// References the object definitions that are stored in a Configuration(typically referring to a xml document).
/// <br/>The defintion may contain:
/// <br/>Level Properties 
/// </summary>
public class WaveLevelDefinition
{

	
	
    private static string OBJECT_ELEMENT = "level";
    private static string UNIT_ELEMENT = "unit";
    private static string WAVE_ELEMENT = "wave";
    private static string ATTRIBUTE_ELEMENT = "attribute";

    Hashtable attributeMap;
    string waveName;
    List<string> unitKey;
    List<string> unitCount;

    Dictionary<string, Dictionary<string, string>> childUnitMap;

    public string WaveName {
        get {
            return waveName;
        }
        set {
            waveName = value;
        }
    }

    public List<string> UnitCount {
        get {
            return unitCount;
        }
        set {
            unitCount = value;
        }
    }

    public List<string> UnitKey {
        get {
            return unitKey;
        }
        set {
            unitKey = value;
        }
    }
    public Dictionary<string, Dictionary<string, string>> ChildUnitMap {
        get {
            return childUnitMap;
        }
        set {
            childUnitMap = value;
        }
    }

    /// <summary>
    /// This constructor leaves every collection null, so the attribute and unit accessors need the
    /// XmlNode constructor.
    /// </summary>
    public WaveLevelDefinition(string level)
    {
		
    }

    public WaveLevelDefinition(XmlNode node)
    {
        attributeMap = new Hashtable();
        unitKey = new List<string>();
        unitCount = new List<string>();
        childUnitMap = new Dictionary<string, Dictionary<string, string>>();

        // The name attribute is required, and DefinitionParser keys the wave map by it.
        waveName = node.Attributes.GetNamedItem("name").Value;
        XmlNodeList list = node.ChildNodes;
        for (int i = 0; i < list.Count; i++)
        {
            // Child elements other than unit and attribute are ignored.
            if (UNIT_ELEMENT.Equals(list[i].Name))
            {
                ParseUnit(list[i]);
            }
            else if (ATTRIBUTE_ELEMENT.Equals(list[i].Name))
            {
                ParseAttribute(list[i]);
            }
        }
    }

    /// <summary>
    /// Parses the attribute.节点中包含属性集合，该方法临时存储当前读取到的属性，便于在一个节点中获取它
    /// </summary>
    /// <param name='node'>
    /// Node.
    /// </param>
    private void ParseAttribute(XmlNode node)
    {
        Assertion.Assert(ATTRIBUTE_ELEMENT.Equals(node.Name), "The specified node must be an '" + ATTRIBUTE_ELEMENT + "' node.");

        XmlAttributeCollection attributes = node.Attributes;
        string name = attributes.GetNamedItem("name").Value;
        Assertion.Assert(!Utils.IsEmpty(name), "name must not be null or empty.");
        string thisvalue = attributes.GetNamedItem("value").Value;
        Assertion.Assert(!Utils.IsEmpty(thisvalue), "value must not be null or empty.");
        // A repeated attribute name throws an ArgumentException.
        attributeMap.Add(name, thisvalue);        
    }

    /// <summary>
    /// Parses the unit.节点中包含属性集合，该方法临时存储当前读取到的属性，便于在一个节点中获取它
    /// </summary>
    /// <param name='node'>
    /// Node.
    /// </param>
    private void ParseUnit(XmlNode node)
    {
        Assertion.Assert(UNIT_ELEMENT.Equals(node.Name), "The specified node must be an '" + UNIT_ELEMENT + "' node.");

        XmlAttributeCollection attributes = node.Attributes;
        string name = attributes.GetNamedItem("name").Value;
        Assertion.Assert(!Utils.IsEmpty(name), "name must not be null or empty.");
        string thisvalue = attributes.GetNamedItem("value").Value;
        Assertion.Assert(!Utils.IsEmpty(thisvalue), "value must not be null or empty.");

        // unitKey and unitCount are parallel lists. Index i in both describes the i-th unit
        // element, with the count kept as a string.
        unitKey.Add(name);
        unitCount.Add(thisvalue);

        XmlNodeList list = node.ChildNodes;
        Dictionary<string, string> childMap = new Dictionary<string, string>();
        // Every child node of a unit must carry both name and value attributes.
        for (int j = 0; j < list.Count; j++)
        {
            XmlAttributeCollection childAttributes = list[j].Attributes;
            string childName = childAttributes.GetNamedItem("name").Value;
            string childValue = childAttributes.GetNamedItem("value").Value;
            // A two-digit position prefix keeps repeated names apart and records their order, so
            // the second child "speed" is stored as "01speed".
            childMap.Add(j.ToString("00") + childName, childValue);
        }

        // The suffix is the running unit count across all names, starting at 1. If the third unit
        // is "orc", it is keyed "orc003".
        childUnitMap.Add(name + unitKey.Count.ToString("000"), childMap);

    }

    /// <summary>
    /// Determines whether this instance has attribute the specified name.
    /// </summary>
    /// <param name='name'>
    /// Name.
    /// </param>
    public bool HasAttribute(string name)
    {
        return (! (attributeMap[name] == null));
    }

    /// <summary>
    /// Sets the value of the named attribute to the provided value.用于在游戏运行时，动态调整该值
    /// </summary>
    /// <returns>
    /// The new value that was set, or null if the attribute is not known for this definition.
    /// </returns>
    /// <param name='name'>
    /// The name of the attribute.
    /// </param>
    /// <param name='value'>
    /// The new value of the attribute.
    /// </param>
    public string SetAttributeValue(string name, string value)
    {
        // Only existing names are replaced. An unknown name adds nothing and returns null.
        if (attributeMap[name] != null)
        {
            attributeMap[name] = value;
        }
        else
        {
            return null;
        }
        return value;
    }

    /// <summary>
    /// Gets the attribute value.
    /// </summary>
    /// <returns>
    /// The attribute value.
    /// </returns>
    /// <param name='name'>
    /// Name.
    /// </param>
    public string GetAttributeValue(string name)
    {
        // An unknown name yields null instead of throwing.
        string returnvalue;
        if (attributeMap[name] != null)
        {
            returnvalue = (string)attributeMap[name];
        }
        else
        {
            returnvalue = null;
        }
        return returnvalue;
    }

    /// <summary>
    /// Returns a list of attribute names for this definition
    /// </summary>
    /// <returns>
    /// The attribute keys.
    /// </returns>
    public ArrayList GetAttributeKeys()
    {
        System.Collections.ArrayList keyList = new System.Collections.ArrayList(attributeMap.Keys);
        return keyList;
    }

    /// <summary>
    /// Verifies the check.用于调试
    /// </summary>
    public void VerifyCheck()
    {
        Debug.Log("keys size " + GetAttributeKeys().Count);
        foreach (string key in GetAttributeKeys())
        {
            Debug.Log("Key = " + key + " , Value = " + GetAttributeValue(key));
        }
    }
}
