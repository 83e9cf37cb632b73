/*
 * Converts the settings tree to and from XML. A Forms root holds Form elements, and each Form
 * holds Item elements with Name and Type attributes. An Item carries Value, Tag and Desc children,
 * or else nested items, a nested form, or an ArrayList of ArrayItem elements. Writing walks CForms
 * and CItems recursively and picks an encoding by each item's TypeName. Reading is a set of
 * mutually recursive methods that each record the reader's depth on entry and stop when the reader
 * returns to that depth. The static helpers wrap both directions for a CHostForm in a string, and
 * errors are reported through _lastXmlError.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Xml;
using System.IO;

/**
 * @class	CXmlIO
 * @brief	XML I/O Utility
 */

namespace Pribevio.AppSettings

{
	internal class CXmlIO {

		//================
		// Members		
		//================
	
		// Stores the last error occurred under XML I/O processing
		internal string	_lastXmlError;
		/// <summary>
		/// Text of every XML comment met outside the Forms element while reading, one per line,
		/// appended to whatever the field already holds.
		/// </summary>
		internal string	_xmlComments;

		/// <summary>
		/// _tree is handed to each new CItems built while reading; _forms is the collection written
		/// out, and the one filled when reading.
		/// </summary>
		internal CTree _tree;
		internal CForms _forms;

		//==========================
		// Private Helper Functions
		//==========================

		private string FontToString(Font f) {

			// Writes six fields separated by "|" in the order StringToFont reads them back:
			// family, size, style, unit, GDI character set and vertical flag.
			StringBuilder s = new StringBuilder(128);

			s.Append(f.FontFamily.Name);	s.Append("|");
					   s.Append(f.Size);    s.Append("|");
			         s.Append(f.Style);  s.Append("|");
				      s.Append(f.Unit);  s.Append("|");
						s.Append(f.GdiCharSet); s.Append("|");
						s.Append(f.GdiVerticalFont);

			return s.ToString();
		}	// FontToString()

		/// <summary>
		/// A parse failure, too few fields, or an unknown style or unit name gives null instead of
		/// throwing; style and unit names are matched ignoring case.
		/// </summary>
		private Font StringToFont(String s) {
			 // Skip invalid fonts
			try {
				char split = '|';
				string[] ss = s.Split(split);

				return new Font(ss[0],
					float.Parse(ss[1]),
					(FontStyle)Enum.Parse(typeof(FontStyle),ss[2],true),
					(GraphicsUnit)Enum.Parse(typeof(GraphicsUnit),ss[3],true),
					Convert.ToByte(ss[4]),
					Convert.ToBoolean(ss[5]) );
			} catch {
				return null;
			}
		}	// StringToFont(string)

		private string PointToString(Point sz) {

			return sz.X + "," + sz.Y;

		}	//	PointToString

		/// <summary>
		/// Expects "x,y" as PointToString writes it, for example "10,-5" gives Point(10,-5); unlike
		/// StringToFont, bad text throws here.
		/// </summary>
		private Point StringToPoint(String st) {
			char split = ',';
			int x = int.Parse(st.Split(split)[0]);
			int y = int.Parse(st.Split(split)[1]);

			return new Point(x,y);
		}	// StringToPoint(string)

		private string SizeToString(Size sz) {

			return sz.Width + "," + sz.Height;
		}	// SizeToString(Size)

		private Size StringToSize(String st) {
			char split = ',';
			int w = int.Parse(st.Split(split)[0]);
			int h = int.Parse(st.Split(split)[1]);

			return new Size(w,h);
		}	// StringToSize(String)

		//==============================
		// XML-Related - Write Function
		//==============================

		private void WriteArrayListItems(ArrayList arrLst,ref XmlTextWriter xWriter) {
			int		iCnt = 0;
		    iCnt = arrLst.Count;
			// An empty list writes nothing, so the enclosing Item closes with no children;
			// ReadEachArrayListItem reads such a self-closing Item as an empty list.
			if (iCnt==0) return;
			xWriter.WriteStartElement("ArrayList");
			// The element type is taken from the first entry only, and every entry is converted
			// back with that one type.
			xWriter.WriteAttributeString("Type", arrLst[0].GetType().Name);
			for (int i=0;i<=iCnt-1;i++) {
				xWriter.WriteElementString("ArrayItem",arrLst[i].ToString());
			}
			xWriter.WriteEndElement();
		}	// (ArrayList.ref XmlTextWriter)

		/// <summary>
		/// Writes one Item element per entry, with its Name and TypeName. The switch on TypeName
		/// chooses the body; nested collections and forms recurse into this method, so their items
		/// end up nested inside the parent Item.
		/// </summary>
		private void WriteXMLForm(CItems curItems, ref XmlTextWriter xWriter) {
			foreach (CItem oCurItem in curItems) {
				xWriter.WriteStartElement("Item");
				xWriter.WriteAttributeString("Name", oCurItem.Name);
				xWriter.WriteAttributeString("Type", oCurItem.TypeName);
				switch (oCurItem.TypeName) {

					case "CItems":	// Collection
						WriteXMLForm( (CItems) oCurItem, ref xWriter);
						break;

					case "CForm":	// Form
						xWriter.WriteStartElement("Form");
						xWriter.WriteAttributeString("Name", ((CForm)oCurItem).Name);
						WriteXMLForm( ((CForm)oCurItem).Items, ref xWriter);
						xWriter.WriteEndElement();
						break;

					case "ArrayList":		// Array of values
						WriteArrayListItems( (ArrayList)oCurItem ,ref xWriter);
						break;

					// Example: opaque red is written as its ARGB value, -65536, and is read back
					// through Color.FromArgb.
					case "Color":	// Write color: ARGB Int32
						Color color = (Color)oCurItem;
						xWriter.WriteElementString("Value", color.ToArgb().ToString());
						break;

					case "Font":	// Write font info as: Name|Size|Style|Unit|CharSet|Vertical
						xWriter.WriteElementString("Value", FontToString( (Font)oCurItem) );
						break;

					case "Size":	// Write size info as string: width,height
						xWriter.WriteElementString("Value", SizeToString((Size)oCurItem) );
						break;

					case "Point":	// write Point info as string: x,y
						xWriter.WriteElementString("Value",PointToString((Point)oCurItem) );
						break;

					default:
						if (oCurItem != null) {
							// Any type not listed above is cast to its text; the reader converts the
							// types it names back and returns unknown types as the raw text.
							xWriter.WriteElementString("Value", (string)oCurItem);
						}
						break;

				}	// switch

				// Tag and Desc are written only when non-empty, after the value.
				if (oCurItem.Tag.Length > 0) {
					xWriter.WriteElementString("Tag", oCurItem.Tag);
				}

				if (oCurItem.Description.Length > 0) {
					xWriter.WriteElementString("Desc", oCurItem.Description);
				}

				xWriter.WriteEndElement();

			}
		}	// WriteXMLForm(CItems,ref XmlTextWriter)

		// Writes all forms/items in _forms to the xWriter (XmlTextWriter) set.
		public bool WriteToXmlWriter(XmlTextWriter xWriter) {
			bool		bStatus = true;

			_lastXmlError = "";

			try {
				xWriter.Formatting = Formatting.Indented;
				// The true argument writes standalone="yes" in the declaration; the comment that
				// follows is gathered into _xmlComments when the document is read back.
				xWriter.WriteStartDocument(true);
				xWriter.WriteComment("XML Version=2.0");


				xWriter.WriteStartElement("Forms");

				foreach (CForm oForm in _forms) {
					xWriter.WriteStartElement("Form");
					xWriter.WriteAttributeString("Name", oForm.Name);
					WriteXMLForm(oForm.Items, ref xWriter);
					xWriter.WriteEndElement();
				}

				xWriter.WriteEndElement();
				// Only flushes; the writer belongs to the caller and is closed there, as in
				// HostFormToXmlString.
				xWriter.Flush();
			} catch(Exception e) {
				Console.WriteLine(e.ToString());
				_lastXmlError = "Cannot write items. " + e.Message;
				bStatus = false;
			}

		    return bStatus;
		}	// WriteToXmlWriter(XmlTextWriter)

		//==============================
		// XML-Related - Read Functions
		//==============================
		private void ReadAllItemData(CItem curItem, string sType, ref XmlTextReader xReader) {
			// Reads Value, Tag and Desc children in any order. After each one is consumed, it
			// returns if the reader has come back to the Item's depth, meaning it stands on the
			// Item's end tag. The three checks run one after another in a single pass, so a Tag
			// that directly follows a Value is handled without another Read. Value text is
			// converted with the Item's Type attribute.
			int initDepth = 0;

			initDepth = xReader.Depth;
			while (xReader.Read()) {
				if (xReader.NodeType == XmlNodeType.Element) {
					if (xReader.Name == "Value" ) {
						 curItem.Value = ConvertFromXmlToType(xReader.ReadElementString(),sType);
						if (initDepth==xReader.Depth) {
							return;
						}
					}

					if (xReader.Name == "Tag" ) {
						curItem.Tag = xReader.ReadElementString();
						if (initDepth==xReader.Depth) {
							return;
						}
	 				}
			
					if (xReader.Name == "Desc" ) {
						curItem.Description= xReader.ReadElementString();
						if (initDepth==xReader.Depth) {
							return;
						}
					}
				}
			}
		}	// ReadAllItemData(CItem, string, XmlTextReader)


		/// <summary>
		/// Replaces the item's value with a new CItems filled from the nested Item elements. For
		/// names ending in "MRU", the entries held before are kept aside, and each ItemValue entry
		/// missing from the file is added back by name only, so the registered slots survive the
		/// load.
		/// </summary>
		private void ReadEachItemInSubItem(CItem parentItem, ref XmlTextReader xReader) {

			int initDepth = 0;
			CItems subItems = new CItems(_tree); 
			bool isMRU = (parentItem.Name.EndsWith("MRU"));
			CItems savedCopy = null;
			if (isMRU) {
				savedCopy = (CItems)parentItem.Value;
			}

			parentItem.Value = subItems;
            initDepth = xReader.Depth;
			// A self-closing Item holds no sub-items: reading on would step onto its next sibling.
			bool isEmpty = xReader.IsEmptyElement;
			while (!isEmpty && xReader.Read()) {
				// Stops on the Item's end tag, which sits at the depth recorded on entry.
				if (initDepth==xReader.Depth) {
					break;
				}

				if (xReader.NodeType == XmlNodeType.Element && xReader.Name == "Item") {
					ReadItemAndGetType(subItems, ref xReader);
				}
			}
			if (isMRU && savedCopy!=null) {
				foreach (CItem it in savedCopy) {
					if (it.Name.StartsWith("ItemValue")) {
						//foreach value loaded did we already load it?
						bool found = false;
						// Example: with ItemValue1 to ItemValue3 held before and only ItemValue1
						// in the file, ItemValue2 and ItemValue3 are added.
						foreach (CItem foundIt in subItems) {
							if (foundIt.Name==it.Name) {
								found = true;
							}
						}
						if (!found) {
							//add the missing item by name
							subItems.Add(it.Name);
						}
					}
				}
			}
		}

		/// <summary>
		/// Type names are matched exactly as written in the Type attribute; any other name returns
		/// the text unchanged. The Convert calls parse with the current culture.
		/// </summary>
		private object ConvertFromXmlToType(string valueFromXML, string typeFromXML) {
			switch (typeFromXML) {
				case "Boolean":
					return Convert.ToBoolean(valueFromXML);
				case "Byte":
					return Convert.ToByte(valueFromXML);
				case "Char":
					return Convert.ToChar(valueFromXML);
				case "DateTime":
					return Convert.ToDateTime(valueFromXML);
				case "Decimal":
					return Convert.ToDecimal(valueFromXML);
				case "Double":
					return Convert.ToDouble(valueFromXML);
				case "Int16":
					return Convert.ToInt16(valueFromXML);
				case "Int32":
					return Convert.ToInt32(valueFromXML);
				case "Int64":
					return Convert.ToInt64(valueFromXML);
				case "Single":
					return Convert.ToSingle(valueFromXML);
				case "UInt16":
					return Convert.ToUInt16(valueFromXML);
				case "UInt32":
					return Convert.ToUInt32(valueFromXML);
				case "UInt64":
					return Convert.ToUInt64(valueFromXML);
				case "Font":
					return StringToFont(valueFromXML);
				case "Size":
					return StringToSize(valueFromXML);
				case "Point":
					return StringToPoint(valueFromXML);
				case "Color":
					return Color.FromArgb(Convert.ToInt32(valueFromXML));
				default:
					return valueFromXML;
			}
		}	// (string,string)=object

		/// <summary>
		/// Reads the ArrayList child and converts each ArrayItem with the ArrayList element's Type
		/// attribute; the collected list becomes the item's value.
		/// </summary>
		private void ReadEachArrayListItem(CItem parentItem, ref XmlTextReader xReader) {
			int initDepth = 0;
			string  typeInXml;
			ArrayList oArr = new ArrayList();

			// An empty list is written as a self-closing Item; reading on would step onto its next
			// sibling, so it is taken as it stands.
			if (xReader.IsEmptyElement) {
				parentItem.Value = oArr;
				return;
			}
			while (xReader.Read()) {
				if (xReader.NodeType == XmlNodeType.Element && xReader.Name == "ArrayList") {
					initDepth = xReader.Depth;
					typeInXml = xReader.GetAttribute( "Type");
					// Moves onto the first ArrayItem; the loop then runs until ReadElementString
					// brings the reader back to the ArrayList's depth, on its end tag.
					xReader.Read();		// Advances to node underlying "ArrayList"
					do  {
						if (xReader.NodeType == XmlNodeType.Element && xReader.Name == "ArrayItem") {
							oArr.Add( ConvertFromXmlToType(xReader.ReadElementString(),typeInXml) );
						}
					}   while (initDepth!=xReader.Depth);
				}		
				// Runs after the first node past the Item start, whether or not that node was an
				// ArrayList, so a non-empty Item without one still gets an empty list.
				parentItem.Value = oArr;	// Copy key,value pairs
				return;
			}
		}	// ReadEachArrayListItem()


		/// <summary>
		/// Adds every Item element below the current one to parentItems, and returns on the end tag
		/// at the starting depth.
		/// </summary>
		private void ReadEachSubItemInItems(CItems parentItems, ref XmlTextReader xReader) {
			int initDepth = 0;

			initDepth = xReader.Depth;
			while (xReader.Read()) {
				if (initDepth==xReader.Depth) {
					return;
				}
				if (xReader.NodeType == XmlNodeType.Element && xReader.Name == "Item") {
					ReadItemAndGetType(parentItems, ref xReader);
				}
			}
		}	// ReadEachSubItemInItems(CItems,XmlTextReader)

		/// <summary>
		/// Called with the reader on an Item start tag. It adds an entry named by the Name
		/// attribute, then passes the reader to the method for its Type, each of which leaves the
		/// reader at or past the Item's end.
		/// </summary>
		private void ReadItemAndGetType(CItems colItems,ref XmlTextReader xReader) {
			string sName = "";
			string sType;
			CItem curItem = null;

			sName = xReader.GetAttribute("Name");
			sType = xReader.GetAttribute("Type");
			curItem = colItems.Add(sName);

			switch (sType) {
				case "CItems":
					ReadEachItemInSubItem(curItem,ref xReader);
					break;
				case "CForm":
					ReadEachFormInForms(curItem,ref xReader);
					break;
				case "ArrayList":
					ReadEachArrayListItem(curItem,ref xReader);
					break;
				default: 
					ReadAllItemData(curItem,sType,ref xReader);
					break;
			}
		}	// ReadItemAndGetType()

		private void ReadEachItemInForm(CForm curForm, ref XmlTextReader xReader) {
			int initDepth = 0;

			initDepth = xReader.Depth;
			// A form with no items is a self-closing element, followed at once by the next one.
			if (xReader.IsEmptyElement) {
				return;
			}
			while (xReader.Read()) {
				// Counts, in the static CTree.point, every node read inside a form.
				CTree.point++;
				if (initDepth==xReader.Depth) {
					return;
				}

				if (xReader.NodeType == XmlNodeType.Element) {
					if (xReader.Name == "Item") {
						ReadItemAndGetType(curForm.Items, ref xReader); 
					}
				}
			}
		}	// ReadEachItemInForm(CForm,XmlTextReader)

		/// <summary>
		/// Serves both the root Forms element (parentItem null) and an Item of type CForm. Each
		/// Form element found is added to _forms by name and filled. For a CForm item, the item's
		/// value is set to the form, so with several Form children it holds the last one.
		/// </summary>
		private void ReadEachFormInForms(CItem parentItem,ref XmlTextReader xReader) {
			int initDepth = 0;

			// The loop stops at the end of this element.
			initDepth = xReader.Depth;
			while (xReader.Read()) {
				if (initDepth==xReader.Depth) {
					return;
				}

				if (xReader.NodeType == XmlNodeType.Element) {
					if (xReader.Name == "Form") {
						string sFormName;
						
						sFormName = xReader.GetAttribute("Name");
						// A Form with an empty Name ends the loop, and any later forms in the same
						// element are not read.
						if (sFormName.Length == 0)
						{
							return;
						}
						CForm form;
						if (parentItem == null) {
							form = _forms.Add(sFormName);
						} else {
							form = _forms.Add(sFormName);
							parentItem.Value = form;
						}
						ReadEachItemInForm(form, ref xReader);
					}
				}
			}
		}	// ReadEachFormInForms(CItem,ref XmlTextReader)

		public bool ReadFromXmlReader (XmlTextReader xReader) {
			bool bStatus = true;

			_lastXmlError = "";
			
			try {
				xReader.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
				// With no resolver, the reader does not fetch external DTD or entity references.
				xReader.XmlResolver = null;

				// Adds the element and attribute names to the reader's name table before reading
				// starts.
				xReader.NameTable.Add("Form");
				xReader.NameTable.Add( "Forms" );
				xReader.NameTable.Add( "Item" );
				xReader.NameTable.Add( "Items" );
				xReader.NameTable.Add( "Name" );
				xReader.NameTable.Add( "Type" );
				xReader.NameTable.Add( "Value" );
				xReader.NameTable.Add( "ArrayList" );
				xReader.NameTable.Add( "ArrayItem" );
				xReader.NameTable.Add("Items");

				// Scans the whole document: each Forms element is read by ReadEachFormInForms, and
				// comments outside those elements are collected.
				while (xReader.Read()) {
					if (xReader.NodeType == XmlNodeType.Comment) {
						_xmlComments +=xReader.Value + "\n";
					}
					if (xReader.NodeType == XmlNodeType.Element) {
						if (xReader.Name == "Forms") {
							if (xReader.NodeType == XmlNodeType.Element) {
								if (xReader.Name == "Forms") {
									ReadEachFormInForms(null,ref xReader);
								}
							}
						}
					}

				}	// while
			} catch(Exception e) {
				// Any exception, such as malformed XML or a failed conversion, ends the read with
				// false; items read up to that point stay in _forms.
				_lastXmlError = "Cannot read items\n. " + e.Message + "\nLine "+xReader.LineNumber;
				bStatus = false;
			}

			return bStatus;
		}	// ReadFromXmlReader()
		
		// 
		// Static functions 
		//

		/// <summary>
		/// save the forms items as a xml encoded string.
		/// </summary>
		public static string HostFormToXmlString(CHostForm host) {
			// Writes the host's forms into memory as UTF-8 and turns them back into a string. A
			// writer failure is raised as an exception carrying _lastXmlError, and the writer is
			// closed in every case.
			XmlTextWriter xWriter = null;
			try {
				MemoryStream ms = new MemoryStream();
				xWriter = new XmlTextWriter(ms, Encoding.UTF8);
				CXmlIO x = new CXmlIO() { _forms=host._tree.Forms };
				// A failed write leaves the text cut short; it is reported as the catch below does.
				if (!x.WriteToXmlWriter(xWriter)) {
					throw new Exception(x._lastXmlError);
				}
				// Rewinds the stream, so the StreamReader reads everything that was written.
				ms.Position = 0;
				StreamReader sr = new StreamReader(ms);
				string val = sr.ReadToEnd();
				return val;
			} catch (Exception e){
				
				throw(e);
			} finally {
				if (xWriter != null) {
					xWriter.Close();
				}
			}
		}	// HostFormToXmlString

		/// <summary>
		/// reads the xml string and sets the members of the items.
		/// </summary>
		public static bool HostFormFromXmlString(CHostForm host,string from) {
			// Parses the string itself as a document, not as a file path. Unlike the writer, this
			// also sets _tree. Read errors give false rather than an exception, and ControlFromXml
			// relies on that to try the text again as compressed data.
			XmlTextReader xReader = null;
			try {
				xReader = new XmlTextReader( from, System.Xml.XmlNodeType.Document, null);
				CXmlIO x = new CXmlIO() { _forms=host._tree.Forms, _tree=host._tree };
				bool ret = x.ReadFromXmlReader(xReader);
				return ret;
			} catch (Exception e){
				throw(e);
			} finally {
				if (xReader != null) {
					xReader.Close();
				}
			}
		}	// HostFormFromXmlString
	}	// class
}	// ns
