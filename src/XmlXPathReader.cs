/*
 * Holds one XML document and turns XPath selections on it into JSON text: getJSONString selects
 * nodes under the document element, and getJsonDataEx maps each element recursively to {name:
 * {_attr: value, __value: text, _: [children]}}. A load must run first, since until then root is
 * null and queries return "" or null. filterXML deletes nodes from the shared document, which
 * changes what later queries see.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using JSONSharp.Collections;
using JSONSharp.Values;
using System.IO;
using JSONSharp;

namespace IfaceControlLib
{
	/// <summary>
	/// Summary description for XmlXPathReader.
	/// This is class helper for parsing xml data
	/// </summary>
	public class XmlXPathReader
	{
		public XmlXPathReader()
		{
		}
		/// <summary>
		/// XmlResolver is null, so external DTDs and entities are not fetched while loading.
		/// </summary>
		private XmlDocument doc = new XmlDocument { XmlResolver = null };
		private XmlElement root = null;
		public void LoadXmlFN(string FileName)
		{
			// An empty name or a missing file leaves the previously loaded document and root
			// unchanged.
			if (FileName!="" && File.Exists(FileName))
			{
				string dataXml = File.ReadAllText(FileName,System.Text.Encoding.GetEncoding(1251));
				doc.LoadXml(dataXml);
				root = doc.DocumentElement;
			}
		}
		public void LoadXml(string XmlData)
		{
			doc.LoadXml(XmlData); 
			root = doc.DocumentElement;			
		}		
		
		public XmlNodeList SelectNodes(string xpath)
		{
			if (root != null) return root.SelectNodes(xpath);
			else return null;
		}
		public string getJSONString(string xpath, string depth, string filter)
		{
			if (root == null) return "";
			try
			{
				// A "count(...)" wrapper is stripped and evaluated as a node count: "count(item)"
				// selects "item" and returns text such as "3" instead of JSON.
				if (xpath.StartsWith("count(") && xpath.EndsWith(")")) return root.SelectNodes(xpath.Substring(6, xpath.Length - 7)).Count.ToString();
				return getNodesJSONString(root.SelectNodes(xpath), depth, filter);
			}
			catch (XPathException)
			{
				return "";
			}

		}
		public void filterXML(string xpath) 
		{
			if (root != null)
			{
				XmlNodeList Nodes = root.SelectNodes(xpath);
				if (Nodes != null)
				{
					for (int i = 0; i < Nodes.Count; i++) 
					{
						XmlNode n = Nodes.Item(i);
						if (n != null) 
						{
							XmlNode p = n.ParentNode;
							if (p != null) p.RemoveChild(n);
						}
					}
				}
			}        
		}
		private string getNodesJSONString(XmlNodeList Nodes, string depth, string filter)
		{
			if (Nodes == null) return "";
			// Depth "" means unlimited (-1); a non-numeric depth throws from int.Parse, outside
			// getJSONString's XPathException catch.
			int d = -1;
			if (depth != "") {
				d = int.Parse(depth);        
			}
			JSONArrayCollection rootJSONValue = new JSONArrayCollection();
			getJSONItem(Nodes, ref rootJSONValue, d, filter);
			return rootJSONValue.ToString();
		}
		private void getJSONItem(XmlNodeList Nodes, ref JSONArrayCollection rootJSONValue, int Depth, string FilterString)
		{
			// The filter is a comma list of "_"-prefixed names, e.g. "_id,_row", matched against
			// attribute and child names; only the selected node's own level is filtered.
			Dictionary<string, int> filterMap = new Dictionary<string, int>();
			if (FilterString.Length > 0) {
				string[] filters = FilterString.Split(',');
				if (filters.Length > 0) {
					for (int i = 0; i < filters.Length; i++) {
						filterMap[filters[i]] = 1;
					}
				}
			}        
			if (Nodes != null) {
				for (int i = 0; i < Nodes.Count; i++)
				{
					XmlNode n = Nodes.Item(i);
					if (n.NodeType == XmlNodeType.Text || n.NodeType == XmlNodeType.CDATA) {
						JSONStringValue jv = new JSONStringValue(n.Value);
						rootJSONValue.Add(jv);
					} else { 
						JSONObjectCollection item = new JSONObjectCollection();
						getJsonDataEx(n, ref item, Depth, filterMap);
						rootJSONValue.Add(item);
					}
				}
			}        
		}
		private void getJsonDataEx(XmlNode Node, ref JSONObjectCollection parentValue, int Level)
		{
			Dictionary<string, int> filterMap = new Dictionary<string, int>();
			getJsonDataEx(Node, ref parentValue, Level, filterMap);
		}
		private void getJsonDataEx(XmlNode Node, ref JSONObjectCollection parentValue, int Level, Dictionary<string, int> filterMap)
		{
			if (Node != null) {
				// An attribute node becomes a single "_name": value entry in the parent rather
				// than a nested object.
				if (Node.NodeType == XmlNodeType.Attribute) {
					parentValue.Add(new JSONStringValue("_" + Node.Name), new JSONStringValue(Node.Value));
				} else {                
					JSONObjectCollection item = new JSONObjectCollection();
					XmlAttributeCollection attColl = Node.Attributes;
					if (attColl != null) {
						for (int i = 0; i < attColl.Count; i++) {
							if (filterMap.Count == 0 || filterMap.ContainsKey("_" + attColl.Item(i).Name))
								item.Add(new JSONStringValue("_" + attColl.Item(i).Name), new JSONStringValue(attColl.Item(i).Value));
						}
					}
					XmlNodeList nodeChilds = Node.ChildNodes;
					if (nodeChilds != null)
					{
						JSONArrayCollection jst = new JSONArrayCollection();
						for (int i = 0; i < nodeChilds.Count; i++)
						{
							XmlNode nodeChild = nodeChilds.Item(i);
							// With a filter, unlisted children are skipped, including text nodes,
							// whose name is "#text", unless "_#text" is listed.
							if (filterMap.Count > 0 && !filterMap.ContainsKey("_"+nodeChild.Name))
								continue;
							if (nodeChild.NodeType != XmlNodeType.Comment)
							{
								if (nodeChild.NodeType == XmlNodeType.Text || nodeChild.NodeType == XmlNodeType.CDATA) {
									item.Add(new JSONStringValue("__value"), new JSONStringValue(nodeChild.Value));
								} else {
									// Child elements are expanded while Level is positive or -1;
									// with depth 1, the selected element's children are expanded
									// at Level 0, showing their attributes and text but not their
									// own child elements.
									if (Level > 0 || Level == -1)
									{
										JSONObjectCollection child = new JSONObjectCollection();
										// The recursion uses the overload without a filter, so
										// nested levels keep all attributes and children.
										getJsonDataEx(nodeChild, ref child, (Level == -1 ? Level : Level - 1));
										jst.Add(child);
									}
								}
							}
						}
						if (jst._values != null) {
							if (jst._values.Count > 0)
								item.Add(new JSONStringValue("_"),jst);                             
						}
					}
					parentValue.Add(new JSONStringValue(Node.Name), item);
				}
			}


		}

	}
}
