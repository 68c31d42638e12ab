// Stand-in for the App42 SDK's storage service: JSON documents by database and collection, one file
// "<db>.<collection>.json" in the data folder (an array of {"docId": ..., "doc": {...}}), read again on
// every call. A find that matches nothing, or an update of an unknown document id, raises App42Exception
// "Not Found" (appErrorCode 2601).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace com.shephertz.app42.paas.sdk.csharp.storage
{
	/// <summary>
	/// Unlike the App42 SDK, which rejects a null or blank database name, collection name or other
	/// argument with an App42Exception, this stub checks none of them, so a blank name just gives a
	/// file such as ".games.json".
	/// </summary>
	public class StorageService
	{
		public void FindAllDocuments(string dbName, string collectionName, App42CallBack callback)
		{
			App42Files.Answer(callback, () => Find(dbName, collectionName, doc => true));
		}

		public void FindDocumentByKeyValue(string dbName, string collectionName, string key, string value, App42CallBack callback)
		{
			App42Files.Answer(callback, () => Find(dbName, collectionName, doc => {
				var v = doc[key] as JsonValue;
				if (v == null) return false;
				return (v.TryGetValue(out string s) ? s : v.ToJsonString()) == value;
			}));
		}

		public void InsertJSONDocument(string dbName, string collectionName, string json, App42CallBack callback)
		{
			App42Files.Answer(callback, () => {
				var doc = JsonNode.Parse(json).AsObject();
				string id = Guid.NewGuid().ToString("N");
				App42Files.Edit(File(dbName, collectionName), list => {
					list.Add(new JsonObject { ["docId"] = id, ["doc"] = doc.DeepClone() });
					return true;
				});
				return new Storage(new List<Storage.JSONDocument> { new Storage.JSONDocument(id, doc.ToJsonString()) });
			});
		}

		public void UpdateDocumentByDocId(string dbName, string collectionName, string docId, string json, App42CallBack callback)
		{
			App42Files.Answer(callback, () => {
				var doc = JsonNode.Parse(json).AsObject();
				bool found = false;
				App42Files.Edit(File(dbName, collectionName), list => {
					foreach (var entry in list)
						if ((string)entry["docId"] == docId) { entry["doc"] = doc.DeepClone(); found = true; }
					return found;
				});
				if (!found) throw App42Exception.NotFound("No document with id " + docId + " in " + dbName + "/" + collectionName + ".");
				return new Storage(new List<Storage.JSONDocument> { new Storage.JSONDocument(docId, doc.ToJsonString()) });
			});
		}

		static string File(string dbName, string collectionName)
		{
			return dbName + "." + collectionName + ".json";
		}

		static Storage Find(string dbName, string collectionName, Func<JsonObject, bool> match)
		{
			var docs = new List<Storage.JSONDocument>();
			foreach (var entry in App42Files.Edit(File(dbName, collectionName), list => false))
			{
				var doc = entry["doc"].AsObject();
				if (match(doc)) docs.Add(new Storage.JSONDocument((string)entry["docId"], doc.ToJsonString()));
			}
			if (docs.Count == 0) throw App42Exception.NotFound("No document found in " + dbName + "/" + collectionName + ".");
			return new Storage(docs);
		}
	}

	/// <summary>A storage answer: the documents found or written.</summary>
	public class Storage
	{
		List<JSONDocument> docs;

		internal Storage(List<JSONDocument> docs) { this.docs = docs; }

		public IList<JSONDocument> GetJsonDocList() { return docs; }

		public class JSONDocument
		{
			string docId, jsonDoc;

			internal JSONDocument(string docId, string jsonDoc) { this.docId = docId; this.jsonDoc = jsonDoc; }

			public string GetDocId() { return docId; }
			public string GetJsonDoc() { return jsonDoc; }
		}
	}
}
