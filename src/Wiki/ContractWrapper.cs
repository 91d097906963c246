/*
 * Builds the serializable wiki record for one data element. SetContract fills the title, display
 * name, description and media lists from the element and its UI mapper. Subclasses override it,
 * call the base first, and then add entries to Characteristics. The overridable MediaKeys and
 * ExtractDescription choose which images are collected and whether the mapper's description is
 * used. Ignore, IsValid and the media lists are left out of the JSON output and are read by the
 * caller.
 */
using UnityEngine;
using Cyrotor.Framework;
using Cyrotor.Mercury.Wiki.Helpers;
using System.Collections.Generic;
using Newtonsoft.Json;
using Cyrotor.UI;
using System.Linq;
using System.IO;

namespace Cyrotor.Mercury.Wiki
{
  /// <summary>
  /// Base data representation for a wiki entry
  /// </summary>
  public class ContractWrapper<T> where T : IDatatableElement
  {
    [JsonIgnore]
    public bool Ignore;
    [JsonIgnore]
    public bool IsValid = true;

    /// <summary>
    /// Serializes a list into a JSON array of strings.
    /// </summary>
    public static string ListToString<Element>(IEnumerable<Element> list)
    {
      // A null list gives "[]", and null elements become empty strings; for example, {3, null}
      // serializes as ["3",""].
      return JsonConvert.SerializeObject(list == null ? new List<string>() : list.Select(element => element == null ? string.Empty : element.ToString()).ToList());
    }

    virtual public void SetContract(T element)
    {
      this.UniverseName = "Mercury";
      this.Title = TitleHelper.GetTitle(element);
      UIMapper uiMapper = null;
      // When there is no mapper, Name falls back to Title and the description becomes placeholder
      // text built from the title.
      UIMappersHelper.TryGetValue(element.Name, out uiMapper);

      // MediaPaths is reset on every call, but MediasName is replaced only when a mapper is found
      // and MediaKeys is non-null.
      this.MediaPaths = new List<string>();
      if (uiMapper)
      {
        UIMappersHelper.SaveTranslationValue(uiMapper.Title);
        this.Name = uiMapper.Title;
        if (ExtractDescription) {
          UIMappersHelper.SaveTranslationValue(uiMapper.Description);
          this.Description = uiMapper.Description;
        } else {
          this.Description = "Some " + this.Title;
        }

        if (MediaKeys != null)
        {
          this.MediasName = new List<string>();
          string elementTitle = TitleHelper.GetTitle(element);
          int keyListCount = MediaKeys.Length;
          for (int i = 0; i < keyListCount; ++i)
          {
            string key = MediaKeys[i];
            UITexture image = uiMapper.GetImage(key);
            if (image.IsDefined)
            {
              // Removes "Assets" from the project's data path to get the project root, then
              // appends the asset path. The matching media name joins the title, the key and the
              // file extension, for example "Title_Small.png".
              string path = UnityEngine.Application.dataPath.Replace("Assets", string.Empty) + image.AssetPath;
              MediaPaths.Add(path);
              MediasName.Add(elementTitle + "_" + key + Path.GetExtension(path));
            }
          }
        }
      }
      else
      {
        this.Name = this.Title;
        this.Description = "Some " + this.Title;
      }
      // Characteristics is replaced at the very end, so overrides must add entries after calling
      // the base. Adding the same key twice throws.
      this.Characteristics = new Dictionary<string, string>();
    }

    public string UniverseName { get; set; }
    public string Title { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public Dictionary<string, string> Characteristics { get; set; }
    public string ParentTitle { get; set; }
    [JsonIgnore]
    public List<string> MediaPaths { get; set; }
    /// <summary>
    /// Key used to extract media from ui mapper.
    /// </summary>
    [JsonIgnore]
    virtual public string[] MediaKeys { get; set; }
    [JsonIgnore]
    public List<string> MediasName { get; set; }
    virtual public bool ExtractDescription
    {
      get { return true;}
    }
  }
}
