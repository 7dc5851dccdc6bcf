/*
 * Turns a JSON payload into StatisticsRecord objects. It reads "edit_date" into Version and walks
 * the "data" array. Each element gives ten counters and a label, plus one ChapterItem per "meta"
 * entry whose progress class_name matches one of three ResourceKeys.KeyNames entries. Geometry
 * comes from each meta's "detail" object and the remaining attributes from its "progress" object.
 * Only records that end up with at least one item are added to CollectionEntries.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

internal sealed class ConflictDataParser {
	public string Version;
	public List<StatisticsRecord> CollectionEntries = new List<StatisticsRecord>();
	public List<StatisticsRecord> PendingEntries = new List<StatisticsRecord>();

	public ConflictDataParser(string json){
		// 解析到json
		var obj = JObject.Parse(json);
		// jarray 转换为C#列表
		var items = (JArray)obj["data"];
		// The string cast yields null when edit_date is absent, and parsing continues.
		Version = (string)obj.GetValue("edit_date");

		// Each element of data is cast to JObject, and each one needs a meta array holding detail
		// and progress objects.
		foreach(JObject item in items){
			var reader = new StatisticsRecord{
				FirstCount = (int)item.GetValue("firstCount"),
				SecondCount = (int)item.GetValue("secondCount"),
				ThirdCount = (int)item.GetValue("thirdCount"),
				FourthCount = (int)item.GetValue("fourthCount"),
				FifthCount = (int)item.GetValue("fifthCount"),
				SeventhCount = (int)item.GetValue("seventhCount"),
				SixthCount = (int)item.GetValue("sixthCount"),
				EighthCount = (int)item.GetValue("eighthCount"),
				NinthCount = (int)item.GetValue("ninthCount"),
				TenthCount = (int)item.GetValue("tenthCount"),
				Label = (string)item.GetValue("label")
			};

			foreach(JObject meta in (JArray)item["meta"]){
				// json
				var data = (JObject)meta["detail"];
				var progress = (JObject)meta["progress"];

				var classNameProgress = (string)progress.GetValue("class_name");

				// Flags here are read through AppHelpers.HasValue on their string form, and index,
				// value, extra, page and kind are copied.
				if(classNameProgress == ResourceKeys.KeyNames[2]){
					reader.Items.Add(new ChapterItem(){
						ClassName = classNameProgress,
						X = AppHelpers.ParseInt((string)data.GetValue("x")),
						Y = AppHelpers.ParseInt((string)data.GetValue("y")),
						Width = AppHelpers.ParseInt((string)data.GetValue("width")),
						Height = AppHelpers.ParseInt((string)data.GetValue("height")),
						Name = (string)progress.GetValue("name"),
						FirstFlag = AppHelpers.HasValue((string)progress.GetValue("firstFlag")),
						SecondFlag = AppHelpers.HasValue((string)progress.GetValue("secondFlag")),
						ThirdFlag = AppHelpers.HasValue((string)progress.GetValue("thirdFlag")),
						FourthFlag = AppHelpers.HasValue((string)progress.GetValue("fourthFlag")),
						FifthFlag = AppHelpers.HasValue((string)progress.GetValue("fifthFlag")),
						Index = AppHelpers.ParseInt((string)progress.GetValue("index")),
						Value = (string)progress.GetValue("value"),
						Extra = (string)progress.GetValue("extra"),
						Page = AppHelpers.ParseInt((string)progress.GetValue("page")),
						Kind = (string)progress.GetValue("kind")
					});

				}else if(classNameProgress == ResourceKeys.KeyNames[4]){
					// Unlike the other two branches, flags are cast straight to bool, so the JSON
					// must hold booleans. FifthFlag, Index, Value and Extra are not set.
					reader.Items.Add(new ChapterItem(){
						ClassName = classNameProgress,
						X = AppHelpers.ParseInt((string)data.GetValue("x")),
						Y = AppHelpers.ParseInt((string)data.GetValue("y")),
						Width = AppHelpers.ParseInt((string)data.GetValue("width")),
						Height = AppHelpers.ParseInt((string)data.GetValue("height")),
						Name = (string)progress.GetValue("name"),
						FirstFlag = (bool)progress.GetValue("firstFlag"),
						SecondFlag = (bool)progress.GetValue("secondFlag"),
						ThirdFlag = (bool)progress.GetValue("thirdFlag"),
						FourthFlag = (bool)progress.GetValue("fourthFlag"),
						Page = AppHelpers.ParseInt((string)progress.GetValue("page")),
						Kind = (string)progress.GetValue("kind")
					});

				}else if(classNameProgress == ResourceKeys.KeyNames[0] && AppHelpers.HasValue((string)progress.GetValue("hasLink"))){
					// Accepted only when hasLink passes HasValue. Kind is always "external",
					// whatever the JSON says. Meta entries with any other class_name are skipped.
					reader.Items.Add(new ChapterItem(){
						ClassName = classNameProgress,
						X = AppHelpers.ParseInt((string)data.GetValue("x")),
						Y = AppHelpers.ParseInt((string)data.GetValue("y")),
						Width = AppHelpers.ParseInt((string)data.GetValue("width")),
						Height = AppHelpers.ParseInt((string)data.GetValue("height")),
						Name = (string)progress.GetValue("name"),
						FirstFlag = AppHelpers.HasValue((string)progress.GetValue("firstFlag")),
						SecondFlag = AppHelpers.HasValue((string)progress.GetValue("secondFlag")),
						ThirdFlag = AppHelpers.HasValue((string)progress.GetValue("thirdFlag")),
						FourthFlag = AppHelpers.HasValue((string)progress.GetValue("fourthFlag")),
						FifthFlag = AppHelpers.HasValue((string)progress.GetValue("fifthFlag")),
						Index = AppHelpers.ParseInt((string)progress.GetValue("index")),
						Value = (string)progress.GetValue("value"),
						Extra = (string)progress.GetValue("extra"),
						Page = AppHelpers.ParseInt((string)progress.GetValue("page")),
						Kind = "external",
						HasLink = AppHelpers.HasValue((string)progress.GetValue("hasLink")),
						Link = (string)progress.GetValue("link")
					});
				}
			}
			
			// A record whose meta entries all fail the checks above, for example all having other
			// class names, is dropped.
			if (reader.Items.Count() > 0){
				CollectionEntries.Add(reader);
			}
		}
	}
}
