/*
 * Parses query-style text into name/value pairs that are looked up by name, with the first match
 * winning.
 */
using System.Collections.Generic;

namespace IfaceControlLib {
	public delegate void ifaceNavigated (object sender, IfaceNavigatedArgs args);
	public class pair {
		public string name="";
		public string value="";
		public pair(string _name,string _value) {
			name=_name;value=_value;
		}
		public pair(string _src) {
			long a = _src.IndexOf('=');
			// Cuts at the first '=', so "a=b=c" gives name "a" and value "b=c"; without '=' both
			// stay empty.
			if (a!=-1) {
				name=_src.Substring(0,_src.IndexOf('='));
				value=_src.Substring(_src.IndexOf('=')+1);
			}
		}
	}
	public class paramsList : List <pair> {
		public string rawData="";
		public paramsList(string src) {
			string[] list = src.Split(new char[] {'?'});
			// More than one '?' leaves the list empty; "p?x=1&y=2" gives pairs x=1 and y=2, and
			// empty input gives one empty pair.
			if (list.Length==1 || list.Length==2) {
				rawData=list[list.Length-1];
				string[] list2 = rawData.Split(new string[] {"&"},System.StringSplitOptions.None);
				for (long i=0;i<list2.Length;i++) {
					Add(new pair(list2[i]));
				}
			}
		}
		public string getValue(string _name) {
			for (int i=0;i<this.Count;i++) {
				if (this[i].name==_name) {
					return this[i].value;
				}
			}
			return "";
		}
		public bool has(string _name) {
			for (int i=0;i<this.Count;i++) {
				if (this[i].name==_name) {
					return true;
				}
			}
			return false;
		}
	}
}
