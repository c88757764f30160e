/*
 * Writes key/value records to a stream, one per line, each indented by tabLevel tab characters.
 * Text values are written as "{key}value", binary ones as "{key,length}" followed by the raw
 * bytes. With no stream set, every write returns false and writes nothing. ToArray returns the
 * output only when it is a MemoryStream.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Text;
using System.Linq;

namespace Snippets
{	
	public class KMLWriter
	{
		int tabLevel;
		Stream output = null;
		
		public KMLWriter ()
		{
			tabLevel = 0;
		}
		
		public KMLWriter (Stream str) {
			tabLevel = 0;
			output = str;
		}
		
		public Stream getStream() {
			return output;
		}
		public byte[] ToArray() {
			MemoryStream ret = (output as MemoryStream);
			if (ret == null) return null;
			return ret.ToArray();
		}
		public void setOutputStream(Stream str) {
			output = str;
		}
		public void incTabLevel() {tabLevel++;}		
		public void decTabLevel() {if (tabLevel>0) tabLevel--;}

		public bool writeProperty(string key) {
			return writeProperty(key,"");
		}
		public bool writeProperty(string key, int value) {
			return writeProperty(key,string.Format("{0}",value));
		}
		public bool writeProperty(string key, float value) {
			return writeProperty(key,String.Format(cpp.culture,"{0}",value));
		}
		public bool writeProperty(string key, double value) {
			return writeProperty(key,String.Format(cpp.culture,"{0}",value));
		}		
		public bool writeProperty(string key, bool value) {
			// Booleans are stored as 1 or 0, so writeProperty("On", true) at tab level 1 writes
			// "\t{On}1\r\n".
			return writeProperty(key,String.Format(cpp.culture,"{0}",value ? 1 : 0));
		}		
		
		public bool writeProperty(string key, string value) {
			if (output == null) return false;

			for (int a=0;a<tabLevel;a++)
				output.WriteByte((byte)'\t');
			
			// The doubled braces produce literal braces: key "A" with value "5" becomes "{A}5"
			// plus CRLF.
			byte[] data = System.Text.Encoding.UTF8.GetBytes(string.Format("{{{0}}}{1}\r\n",key,value));
			output.Write(data,0,data.Count());
			
			return true;
		}
		
		public bool writeBinaryProperty( string key, string text) {
			return writeBinaryProperty(key,System.Text.Encoding.UTF8.GetBytes(text));
		}
		public bool writeBinaryProperty( string key, int[] data) {
			byte[] bdata = new byte[data.Length*4];
			// Each int becomes four bytes copied straight from memory, so the byte order follows
			// the machine.
			Buffer.BlockCopy(data,0,bdata,0,bdata.Length);
			return writeBinaryProperty(key,bdata);
		}		
		public bool writeBinaryProperty( string key, byte[] data) {
			if (output == null) return false;
			
			for (int a=0;a<tabLevel;a++)
				output.WriteByte((byte)'\t');
			
			
			// For 3 bytes under key "img" the header is "{img,3}". The count is the only thing
			// that marks where the raw bytes end, since they may contain braces or line breaks.
			string text = '{' + string.Format("{0},{1}}}",key,data.Count());
			
			byte[] headerBytes = System.Text.Encoding.UTF8.GetBytes(text);
			output.Write(headerBytes,0,headerBytes.Count());
			output.Write(data,0,data.Count());
			text = string.Format("\r\n");
			byte[] lineEndBytes = System.Text.Encoding.UTF8.GetBytes(text);
			output.Write(lineEndBytes,0,lineEndBytes.Count());
			
			return true;
		}
		
		public bool writeSerializedProperty(string key, object obj)
		{
			MemoryStream ms = new MemoryStream();
			// Serializes by the runtime type as XML, so obj must not be null.
			XmlSerializer x = new XmlSerializer (obj.GetType ());
			x.Serialize (ms, obj);
				
			return writeBinaryProperty(key,ms.ToArray());
		}

		public void close() {
		}
	}

}
