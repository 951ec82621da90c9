/*
 * Loads tutorial definitions from an XML text asset and returns the tutorial steps of one section
 * in numeric order. A section is looked up by "Section" plus its number, and its steps by
 * "Tutorial" plus an index.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Configuration for Tutorial Definition
/// </summary>
public class TutorialConfiguration : Configuration
{
    public const string KEY_TUTORIAL_TYPE = "tutorialType";

    public const string KEY_TUTORIAL_SECTION = "Section";
    public const string KEY_CAMERA_POSITION = "cameraXPosition";
    public const string KEY_MESSAGE = "message";
    public const string KEY_MESSAGE_TAG = "messageTag";
    public const string KEY_NEXT_LABEL = "nextButtonLabel";
    public const string KEY_SKIP_LABEL = "skipButtonLabel";
    
    public const string KEY_TUTOR_FACE = "tutorFace";
    public const string KEY_CHAR_DIRECTION = "charDirection";
    public const string KEY_DIALOG_POSITION = "dialogPosition";
    public const string KEY_POINT_POSITION = "pointerPosition";
    public const string KEY_POINT_MOVEMENT = "pointerMovement";
    public const string KEY_ARROW_POSITION = "arrowPosition";
    public const string KEY_ARROW_DIRECTION = "arrowDirection";
    public const string KEY_CAMERA_TARGET = "cameraTarget";
    public const string KEY_TUTORIAL_CHECKING = "tutorialChecking";
    public const string KEY_TUTORIAL_ACTION="tutorialAction";
    public const string KEY_END_TUTORIAL = "endTutorial";
    public const string KEY_SOUND = "sound";
    public const string KEY_SOUND_DURATION = "soundDuration";
    
    public TextAsset tutorialDefinitionXmlName;

    public TutorialConfiguration()
    {
    }

    // Use this for initialization
    private void Awake()
    {
        configType = global::ConfigType.Tutorial;
        LoadDefinitions();
    }

    public void LoadDefinitions()
    {
        DefinitionXMLName = tutorialDefinitionXmlName;
        base.ParseDefinitions();

        DefinitionsLoaded = true;
    }

    /// <summary>
    /// Gets the tutorial by section, for tutorial scene.
    /// </summary>
    /// <returns>The tutorial list by section.</returns>
    /// <param name="section">Section.</param>
    public ArrayList GetTutorialListBySection(int section)
    {
        // Loads the definitions on demand if Awake has not run yet.
        if (!DefinitionsLoaded) {
            LoadDefinitions();
        }
        
        // The number is appended without padding, so section 2 is looked up as "Section2".
        Definition sectionDef = GetDefinitionByInternalKey(KEY_TUTORIAL_SECTION + section);
        ArrayList tutorList = new ArrayList();
        Debug.Log("sectionDef id:" + section + " Count : " + sectionDef);
        // Indices run from 0 through the child count inclusive, so steps numbered Tutorial1 to
        // TutorialN are all reached. The Hashtable indexer returns null for absent keys, so index
        // 0 and any gaps are skipped, and the list comes out in ascending index order.
        for (int i = 0; i <= sectionDef.ChildObjectMap.Count; i++) {
            if (sectionDef.ChildObjectMap["Tutorial" + i] != null) {//ID Always started from 1
                Definition tutorDef = (Definition)sectionDef.ChildObjectMap["Tutorial" + i];
                tutorList.Add(tutorDef);
            }
        }

        return tutorList;
    }
}
