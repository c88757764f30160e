using System;
using System.Collections.Generic;
using System.Linq;

namespace Snippets
{
	public class KmlReaderObject {
		private List<KmlKeyValue> llista;
		public void setList(List<KmlKeyValue> list)
		{
			llista = list;
		}
		
		public string readString(string key) {
			return readString(key,"");
		}
		/// <summary>
		/// Returns the value of the first entry with a matching key, so later duplicates are
		/// ignored. Before setList is called, the result is defaultValue.
		/// </summary>
		public string readString(string key, string defaultValue)
		{
			if (llista == null) return defaultValue;
			for (int a=0;a<llista.Count();a++)
				if (llista[a].key == key)
					return llista[a].value;
			
			
			return defaultValue;
		}
		/// <summary>
		/// An absent key is false. A present key is true only when cpp.atoi gives a nonzero value.
		/// </summary>
		public bool readBool(string key)
		{
			string v = readString(key,null);
			if ( v==null) return false;
			return cpp.atoi(v)!=0;
		}
		public int readInteger(string key) {
			return readInteger(key,0);
		}
		public int readInteger(string key, int defaultValue)
		{
			string v = readString(key,null);
			if ( v==null) return defaultValue;
			return cpp.atoi(v);
		}
		
		public float readFloat(string key) {
			return readFloat(key,0.0f);
		}
		/// <summary>
		/// defaultValue applies only to a missing key. A present value goes to cpp.atof with 0.0f
		/// as its fallback.
		/// </summary>
		public float readFloat(string key, float defaultValue)
		{
			string v = readString(key,null);
			if ( v==null) return defaultValue;
			
			return cpp.atof(v, 0.0f);
			
		}

	}
}
