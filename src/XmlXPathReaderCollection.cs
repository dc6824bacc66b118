/*
 * Caches one XmlXPathReader per operator id, loading each on first access from the XML string that
 * the OnLoadOperatorXML handler returns for that id.
 */
using System.Collections.Generic;

namespace IfaceControlLib {
	public delegate void rightClick (object sender, rightClickArgs args);
	public class rightClickArgs {
		public int width;
		public int height;
		public string name;
	}
	public delegate string loadOperatorXML (object sender, loadOperatorXMLArgs args);
	public class loadOperatorXMLArgs {
		public string operatorId;
	}
	internal class XmlXPathReaderDictionary : Dictionary <string, XmlXPathReader> {
		public new XmlXPathReader this[string name] {
			get {
				if (!ContainsKey(name)) {
					XmlXPathReader res = new XmlXPathReader();
					// Without a handler the empty reader is still cached; if the returned text is
					// not XML, LoadXml throws before anything is cached.
					if (OnLoadOperatorXML!=null) {
						res.LoadXml(OnLoadOperatorXML(this,new loadOperatorXMLArgs(name)));
					}
					base[name]=res;
				}
				return base[name];
			}
			// The setter replaces a cached reader without calling the handler.
			set {
				base[name]=value;
			}
		}
		public delegate string loadOperatorXML (object sender, loadOperatorXMLArgs args);
		public event loadOperatorXML OnLoadOperatorXML=null;
		public class loadOperatorXMLArgs {
			public string operatorId;
			public loadOperatorXMLArgs(string _operatorId) {
				operatorId = _operatorId;
			}
		}
	}
}
