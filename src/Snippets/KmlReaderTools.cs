/*
 * Collects key/text pairs from a KML reader until a given end key and wraps them in a
 * KmlReaderObject for lookup.
 */
using System.Collections.Generic;

namespace Snippets
{
	public class KmlReaderTools {
		public static KmlReaderObject readKeyValuePairs(KMLReader kml, string endKey)
		{
				List<KmlKeyValue> llista = new List<KmlKeyValue>();
				
				while (true)
				{
					string key;
					KMLReaderStatus res = kml.readHeader(out key);
					// Any status other than OK, end of file included, makes the whole result null.
					if (res != KMLReaderStatus.KMLR_OK)
						return null;
					// The end key stops the loop and is not stored.
					if (key==endKey) // Jump end key "</MATRIX>"
						break;
				
					KmlKeyValue kv = new KmlKeyValue();
					kv.key = key;
					kv.value = kml.readString();
					llista.Add(kv);
				}
		
			KmlReaderObject kmlobj = new KmlReaderObject();
			kmlobj.setList(llista);
			return kmlobj;
		}
	}
}
