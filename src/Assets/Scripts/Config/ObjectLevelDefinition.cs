/*
 * Holds one level's attributes, read from its XML node or built empty from a level number; values
 * are kept as text and read by name.
 */
using System.Collections;
using System.Xml;
using UnityEngine;

// The attributes of one level of an object definition: <level name="1"><attribute name="hp" value="300"/></level>
public class ObjectLevelDefinition
{
    private static string ATTRIBUTE_ELEMENT = "attribute";

    Hashtable attributeMap;
    string levelNum;

    /// <summary>
    /// Kept as text; Configuration.GetSpecificLevel matches it against the level number's text, so
    /// "1" matches and "01" does not.
    /// </summary>
    public string LevelNum {
        get {
            return levelNum;
        }
    }

    public ObjectLevelDefinition(string level)
    {
        levelNum = level;
        attributeMap = new Hashtable();
    }

    /// <summary>
    /// The node's name attribute becomes the level number; child elements other than attribute are
    /// skipped.
    /// </summary>
    public ObjectLevelDefinition(XmlNode node) : this(node.Attributes.GetNamedItem("name").Value)
    {
        foreach (XmlNode child in node.ChildNodes)
        {
            if (ATTRIBUTE_ELEMENT.Equals(child.Name))
            {
                ParseAttribute(child);
            }
        }
    }

    private void ParseAttribute(XmlNode node)
    {
        XmlAttributeCollection attributes = node.Attributes;
        string name = attributes.GetNamedItem("name").Value;
        Assertion.Assert(!Utils.IsEmpty(name), "name must not be null or empty.");
        string thisvalue = attributes.GetNamedItem("value").Value;
        Assertion.Assert(!Utils.IsEmpty(thisvalue), "value must not be null or empty.");
        // A name that appears twice in one level throws here, since Hashtable.Add refuses a
        // duplicate key.
        attributeMap.Add(name, thisvalue);
    }

    public bool HasAttribute(string name)
    {
        return (! (attributeMap[name] == null));
    }

    public string GetAttributeValue(string name)
    {
        return (string)attributeMap[name];
    }

    // The value of the attribute, or the given default (as text) when this level does not set it.
    public string GetAttributeValue(string name, object defaultValue)
    {
        string returnvalue = GetAttributeValue(name);
        // e.g. GetAttributeValue("hp", 100) gives "100" when hp is unset.
        return returnvalue != null ? returnvalue : defaultValue.ToString();
    }

    /// <summary>
    /// Logs the attribute count and then each pair, for checking what was parsed.
    /// </summary>
    public void VerifyCheck()
    {
        Debug.Log("keys size " + attributeMap.Count);
        foreach (string key in attributeMap.Keys)
        {
            Debug.Log("Key = " + key + " , Value = " + GetAttributeValue(key));
        }
    }
}
