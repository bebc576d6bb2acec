// Makes EpicTranslateDictionary.bytes, the resource TranslationDictionary.LoadDictionary reads, from
// EpicTranslateDictionary.tsv (one "key, English, Spanish" line each, tab-separated). Run it here with Mono's
// C# shell: csharp EpicTranslateDictionary.csx
// The stream is a BinaryFormatter Dictionary<CultureInfo, Dictionary<string, string>> with the English, the
// Spanish and, for a language the device does not name (Unknown, the invariant culture), the English texts.
// {tag} stands for the share hashtag, read from the key the game's share text translates.
using System.IO;
using System.Globalization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;

var tag = Regex.Match(File.ReadAllText("../CharacterSelectController.cs"), "Translate\\(\"Play #(\\w+)!\"\\)").Groups[1].Value;
var english = new Dictionary<string, string>();
var spanish = new Dictionary<string, string>();
foreach (var line in File.ReadAllLines("EpicTranslateDictionary.tsv"))
{
    var columns = line.Replace("{tag}", tag).Split('\t');
    english[columns[0]] = columns[1];
    spanish[columns[0]] = columns[2];
}
var dictionary = new Dictionary<CultureInfo, Dictionary<string, string>>
{
    { new CultureInfo("en"), english },
    { new CultureInfo("es"), spanish },
    { CultureInfo.InvariantCulture, new Dictionary<string, string>(english) },
};
using (var file = File.Create("EpicTranslateDictionary.bytes"))
    new BinaryFormatter().Serialize(file, dictionary);
