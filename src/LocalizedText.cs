/*
 * Keeps a TextMeshPro or TextMeshProUGUI text on the same object translated: it translates Key on
 * Awake, on each language change and on inspector validation, and checks for the 3D text component
 * first.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class LocalizedText : MonoBehaviour
{
    public int KeyIndex;
    public string Key;

    private void Awake()
    {
        Localizator.OnLanguageChanged += Translate;
        Translate();
    }

    private void OnDestroy()
    {
        Localizator.OnLanguageChanged -= Translate;
    }

    private void OnValidate()
    {
        Translate();
    }

    public void Translate()
    {    
        var textComponent = GetComponent<TextMeshPro>();
        if(textComponent)
        {
            string translation;
            // When the term has no translation, the existing text is kept.
            textComponent.text = LocalizationManager.TryGetTermTranslation(Key, out translation) ? translation : textComponent.text;
            return;
        }

        var uiTextComponent = GetComponent<TextMeshProUGUI>();
        if (uiTextComponent)
        {
            string translation;
            uiTextComponent.text = LocalizationManager.TryGetTermTranslation(Key, out translation) ? translation : uiTextComponent.text;
            return;
        }
    }
}
