using LitJsonWrapper;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinematics.Dialog {

	public class DialogProvider : IDialogProvider {
		static IDialogProvider instance;

		readonly int cacheSize = 5;
		Dictionary<string, IDialog> cache = new Dictionary<string, IDialog>();
		List<string> lastRetrieved = new List<string>();

		DialogProvider() {}

		public static IDialogProvider Instance {
			get {
				if (instance == null) {
					instance = new DialogProvider();
				}
				return instance;
			}
		}

		/// <summary>
		/// lastRetrieved runs from least to most recently used: a hit moves the id to the end, and
		/// a miss past cacheSize evicts the front entry. ReadDialog runs before cache.Add, so an id
		/// that throws is never cached.
		/// </summary>
		public IDialog GetDialog(string dialogID) {
			if (!cache.ContainsKey(dialogID)) {
				cache.Add(dialogID, ReadDialog(dialogID));
				lastRetrieved.Add(dialogID);
				if (lastRetrieved.Count > cacheSize) {
					cache.Remove(lastRetrieved[0]);
					lastRetrieved.RemoveAt(0);
				}
			} else {
				lastRetrieved.Remove(dialogID);
				lastRetrieved.Add(dialogID);
			}
			return cache[dialogID];
		}

		IDialog ReadDialog(string dialogID) {
			// Find the specified dialog
			string fileName = dialogID.Substring(0, dialogID.LastIndexOf('/'));
			string dialName = dialogID.Substring(dialogID.LastIndexOf('/') + 1);

			TextAsset dialogFile = Resources.Load<TextAsset>("Dialogs/" + fileName);
			JsonObject root = JsonParser.ParseJson(dialogFile.text);

			JsonList dialogsList = root.List("dialogs");

			List<JsonObject> jsonDialog = null;
			foreach (object dialog in dialogsList.list) {
				JsonObject json = (JsonObject)dialog;
				// If several entries share the id, the last one wins.
				if (json.String("id") == dialName) {
					jsonDialog = new List<JsonObject>();
					foreach (object item in json.List("dialog").list) {
						jsonDialog.Add((JsonObject)item);
					}
				}
			}

			if (jsonDialog == null) {
				throw new InvalidOperationException("Dialog '" + dialName + "' not found in file '" + fileName + "'");
			}

			// Create a list with all the elements of the dialog. If it is not a speech, let it be a null element.
			List<Speech?> eitherSpeechesOrNulls = new List<Speech?>(jsonDialog.Count);
			for (int i = 0; i < jsonDialog.Count; i++) {
				JsonObject dialogElement = jsonDialog[i];
				if (!dialogElement.Contains("text")) {
					eitherSpeechesOrNulls.Add(null);
				} else {
					string portraitName = dialogElement.Contains("portrait") ? dialogElement.String("portrait") : string.Empty;
					string charName = dialogElement.Contains("name") ? dialogElement.String("name") : "???";
					string speechText = dialogElement.String("text");

					// If a character is not specified, assume they are the same as the previous one.
					// If the character is not the same as the previous one, a break in the text is assumed by default.
					bool reset = true;
					Speech? assumedPreviousSpeech = null;
					// The first element, and any speech after a non-speech, always resets.
					// Otherwise an explicit "reset" wins, and failing that a change of name.
					if (i != 0) {
						assumedPreviousSpeech = eitherSpeechesOrNulls[eitherSpeechesOrNulls.Count - 1];
					}
					if (assumedPreviousSpeech != null) {
						reset = dialogElement.Contains("reset") ? dialogElement.Boolean("reset") : assumedPreviousSpeech.Value.name != charName;
					}
					eitherSpeechesOrNulls.Add(new Speech(portraitName, charName, speechText, false, reset));
				}
			}

			// Now that we have a list with all elements, we determine whether the character is "talking" or not:
			// A speech is marked as talking if the next speech is null or has a "reset" flag (meaning it is not about the same person, and we want to clear text).
			List<Speech?> returnList = new List<Speech?>(eitherSpeechesOrNulls.Count);
			// This needs a second pass, because a speech's isTalking depends on whether the
			// following element resets.
			for (int i = 0; i < eitherSpeechesOrNulls.Count; i++) {
				if (eitherSpeechesOrNulls[i] == null) {
					returnList.Add(null);
					continue;
				}
				Speech speech = eitherSpeechesOrNulls[i].Value;
				Speech? next = (i + 1 == eitherSpeechesOrNulls.Count) ? null : eitherSpeechesOrNulls[i + 1];
				// The last speech and any speech before a non-speech are always talking.
				bool isTalking = next == null || next.Value.reset;
				returnList.Add(new Speech(speech.portraitName, speech.name, speech.text, isTalking, speech.reset));
			}

			return new Dialog(returnList);
		}
	}
}
