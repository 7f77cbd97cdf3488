/*
 * Parses a signed JSON reply into a Hashtable and cuts out the raw text of its data object and its
 * signature; any exception is logged and leaves the fields null.
 */
using System;
using UnityEngine;
using JsonFx.Json;
using System.Collections;

public class JsonHelper {
    public Hashtable table;
    public string signature;
    public string data;
    public JsonHelper(string jsonString) {
        try {
            this.table = JsonReader.Deserialize<Hashtable>(jsonString);
            // Example: in {"data":{"a":1},"signature":"x"} the slice runs from index 8 to 14,
            // giving {"a":1}.
            int dataStart = jsonString.IndexOf("data");
            dataStart = jsonString.IndexOf('{', dataStart);
            int dataEnd = jsonString.LastIndexOf("signature");
            dataEnd = jsonString.LastIndexOf('}', dataEnd);
            this.data = jsonString.Substring(dataStart, dataEnd - dataStart + 1);
            this.signature = this.table["signature"] as string;
        } catch(Exception e) {
            Debug.Log(e.Message);
        }
    }

    public JsonHelper() {
    }
}
