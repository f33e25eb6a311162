using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Localization data.
/// </summary>
[System.Serializable]
public class LocalizationData {
  public LocalizationItem[] items;
}

/// <summary>
/// Localization item.
/// </summary>
[System.Serializable]
public class LocalizationItem {
  public string k;
  public string v;
}

/// <summary>
/// Holds the key-to-text table and the fonts for the current language. Lookups made before loading
/// finishes return the missing-text string.
/// </summary>
public class LocalizationManager {
  // String(Key) -> String(Displayed name) 
  private Dictionary<string, string> localizedText;
  private bool isReady;

  private const string ASCII_FONT_NAME = "Lato-Light";
  private Font fontAscii;
  private Font fontLocal;

  private string missingTextString = "Localized text not found";

  /// <summary>
  /// Initializes a new instance of the <see cref="LocalizationManager"/> class.
  /// </summary>
  public LocalizationManager() {
    this.localizedText = new Dictionary<string, string>();
  }

  /// <summary>
  /// Sets the text style.
  /// </summary>
  /// <param name="text">Text.</param>
  public void SetTextStyle(Text text) {
    text.GetComponent<Text>().font = fontLocal;
  }

  /// <summary>
  /// Sets the text style for num.
  /// </summary>
  /// <param name="text">Text.</param>
  public void SetTextStyleAscii(Text text) {
    text.GetComponent<Text>().font = fontAscii;
  }

  /// <summary>
  /// Loads the localized text.
  /// </summary>
  /// <returns>The localized text.</returns>
  /// <param name="lang">Lang.</param>
  public IEnumerator LoadLocalizedText(string lang) {
    // Replaces the table so that no entries are left over from an earlier language.
    this.localizedText = new Dictionary<string, string>();
    string filePath = Path.Combine(Application.streamingAssetsPath, "lang/" + lang + ".json");

    using (WWW www = new WWW (filePath)) {
      // wait until the download is done
      yield return www;
      // Dictionary.Add throws on a duplicate key, so every k in a language file has to be unique.
      LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(www.text);
      for (var i = 0; i < loadedData.items.Length; i++) {
        this.localizedText.Add (loadedData.items[i].k, loadedData.items[i].v);
      }
      var fontname = this.GetLocalizedValue ("font");
      // The language file names its own font under the key "font".
      this.fontLocal = Resources.Load<Font>("Font/" + fontname);
      this.fontAscii = Resources.Load<Font>("Font/" + ASCII_FONT_NAME);

      Debug.Log("Data loaded, dictionary contains: " + this.localizedText.Count + " entries");
      // Set only after the entries and fonts are loaded, so a true GetIsReady means lookups return
      // real text.
      this.isReady = true;
      yield return null;
    }
  }

  /// <summary>
  /// Gets the localized value.
  /// </summary>
  /// <returns>The localized value.</returns>
  /// <param name="key">Key.</param>
  public string GetLocalizedValue(string key) {

    string result = missingTextString;
    if (this.localizedText.ContainsKey(key)) {
      result = this.localizedText[key];
    }

    return result;
  }

  /// <summary>
  /// Picks a plural form by count: 0 reads key_zero, 1 reads key_one, and anything else, including
  /// negatives, reads key_other.
  /// </summary>
  public string GetLocalizedValue(string key, int num) {
    if (num == 0) {
      key += "_zero";
    } else if (num == 1) {
      key += "_one";
    } else {
      key += "_other";
    }

    return GetLocalizedValue (key);
  }

  public bool GetIsReady() {
    return this.isReady;
  }
}
