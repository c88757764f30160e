/*
 * Parses KML data into a tree of key/value nodes. Each header becomes a child node holding a
 * string or a byte array. The reader's tab level decides whether the node belongs to the current
 * node, to its last child or to an ancestor. A header read at the wrong depth is parked in static
 * lookahead fields so that another recursion level can take it without reading again. A failed
 * parse yields an empty tree. The getters then search only the direct children, first match
 * winning.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Snippets
{
	[System.Diagnostics.DebuggerDisplay("childs={GetChilds} key={key} value={value}")]
	public class KMLTree {
		string key;
	 	object value;
		/// <summary>
		/// These are static, so the pending header and its length are shared by the whole parse and
		/// reset by each createKMLTree call.
		/// </summary>
		static string lastKey;
		static int lastDataLength;
		
		int GetChilds{
			get{
				return this.childList.Count();
			}
		}
		
		static KMLTree currentTree;
		private List<KMLTree> childList = new List<KMLTree>();
			
		public static KMLTree createKMLTree(byte[] data) { // in bytes
			if (data == null) return new KMLTree();
			return createKMLTree(new System.IO.MemoryStream(data));			
		}
	
		public static KMLTree createKMLTree(System.IO.MemoryStream ms) {

			if (ms == null) return new KMLTree();
			return createKMLTree(new KMLReader(ms));
		}
		public static KMLTree createKMLTree(KMLReader kml) {

			
			if (kml == null) return new KMLTree();
			KMLTree ret = new KMLTree();
			
			currentTree = ret;
			lastKey = null;
			// On any reader error the partly built tree is discarded and an empty tree is
			// returned, which isEmpty reports as true.
			bool result = ret.recursiveLoadTree_r(kml, 0);
			if (!result) return new KMLTree();
			return ret;
		}
		public bool isEmpty() 
		{
			return this.value == null && this.childList.Count() == 0;
		}
		
		KMLTree()
		{
			
		}
		
		/// <summary>
		/// Loops until end of file or until a header belongs to a shallower level. A header from
		/// the lookahead fields is used in place of reading a new one, so it is consumed exactly
		/// once.
		/// </summary>
		bool recursiveLoadTree_r(KMLReader kml, int tabLevel) {
			while (true) {
				string key;
				int dataLength;
				KMLReaderStatus status;
				if (lastKey == null) {
					
					status = kml.readHeader (out key,out dataLength);
					if (status == KMLReaderStatus.KMLR_EOF) { // Read all tags
						break; 
					} else if (status != KMLReaderStatus.KMLR_OK)
						return false;
				} else {
					key = lastKey;
					dataLength = lastDataLength;
					lastKey = null;
				}
				// One level deeper means a child of the last node added, so at least one node must
				// already exist. Two or more levels deeper throws an exception.
				if (tabLevel != kml.getTabLevel()) {
					if (kml.getTabLevel() == tabLevel+1) {
						if (childList.Count() == 0)
							return false;
						KMLTree lastNode = childList[childList.Count() - 1];
						
						lastKey = key;
						lastDataLength = dataLength;

						lastNode.recursiveLoadTree_r(kml,tabLevel + 1);

						// The child returns with the header that ended its level parked in
						// lastKey. If the reader's level still differs from this level, that
						// header belongs further up and stays parked.
						key = lastKey; // Loaded other key already
						dataLength = lastDataLength;
						
						if (tabLevel!=kml.getTabLevel())
							return true; // We have other data to be read...
					} else if (kml.getTabLevel() < tabLevel)
					{
						lastKey = key;
						lastDataLength = dataLength; // But don't read from file

						return true;
					} else {
						throw new Exception("Error: KML tabulation error");
					}
					
				}
				
				if (key != null) {
				
					bool goodData = true;
							
					// A closing key "/X" straight after a child named X is dropped, so only
					// unmatched slash keys become nodes.
					if (key.StartsWith("/"))
						if (childList.Count() > 0)
							if ("/" + childList[childList.Count() - 1].key == key)
								goodData = false; 
					if (goodData) {
						KMLTree node = new KMLTree();
						node.key= key;
						
						// A length of -1 marks a text value; any other length means raw bytes.
						if (dataLength==-1) // Normal string
							node.value = kml.readString();
						else
							node.value = kml.readBinaryData();
						
						childList.Add(node);
					}
					
				}
				
				lastKey = null;
			}
			
			return true;
		}
		
		public KMLTree getSubtree(string key) {
			for (int a=0;a<childList.Count();a++) 
				if (childList[a].key == key)
					return childList[a];
			return null;
		}
		
		public string getString(string key, string defaultValue) {
			for (int a=0;a<childList.Count();a++) 
				if (childList[a].key == key)
					return childList[a].value as string;
			return defaultValue;
		}
		
	
		public int getInt(string key, int defaultValue) {
			string sv = getString(key, null);
			if (sv == null) return defaultValue;
			return cpp.atoi(sv, defaultValue);
		}
		
		public bool getBool(string key, bool defaultValue) {
			string sv = getString(key, null);
			if (sv == null) return defaultValue;
			
			// Special cases
			if (sv == "true" || sv == "True") return true;
			else if (sv == "false" || sv == "False") return false;
			else if (sv == "no" || sv == "No") return false;
			else if (sv == "yes" || sv == "Yes") return true;
			else return (cpp.atoi(sv, defaultValue ? 1:0) != 0);

		}
		
		public float getFloat(string key, float defaultValue) {
			string sv = getString(key, null);
			if (sv == null) return defaultValue;
			
			return cpp.atof(sv, defaultValue);
		}
		public double getDouble(string key, double defaultValue) {
			string sv = getString (key, null);
			if (sv == null)
				return defaultValue;

			return cpp.atod (sv, defaultValue);
		}
		
		public byte[] getBytes(string key) {
			for (int a=0;a<childList.Count();a++) 
				if (childList[a].key == key)
					return childList[a].value as byte[];
			return null;
		}
		
		public List<KMLTree> findAll(string key) { 
			List<KMLTree> ret = new List<KMLTree>();
			foreach(var c in childList) {
				// "*" matches every direct child.
				if(c.key == key || key == "*")
					ret.Add(c);
			}
			return ret;
		}

		public object getValue() {
			return value;
		}
		
		public string getKey() {
			return key;
		}
	}

}
