using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Text;

using ZalneMex;

namespace DalraNia {
	namespace Animation {

		// Provides access to the cookies
		class CookieManager {
			private Movie MyMovie;

			/// <summary>
			/// The dictionary is keyed by cookie name, and a name appears at most once because
			/// SetCookie removes any old entry before adding.
			/// </summary>
			private Dictionary<string, CookieValue> MyValues = new Dictionary<string, CookieValue>();
			private bool MyLoaded = false;
			/// <summary>
			/// This stays true until a set or remove changes the values, and Save only writes the
			/// file while it is false.
			/// </summary>
			private bool MySaved = true;

			public CookieManager(Movie NewMovie) {
				MyMovie = NewMovie;
			}

			bool Loaded {
				get {
					return MyLoaded;
				}
				set {
					MyLoaded = value;
				}
			}

			// Clear any existing cookies - typically when switching projects
			public void Clear() {
				MyValues.Clear();
				// Clearing the loaded flag makes the next access read the file again, for example
				// after the movie has a new file name.
				Loaded = false;
				MySaved = true;
			}

			// Load the cookies from file
			private void Load() {
				if (Loaded == false) {
					// The flag is set before the file is read, so a missing or broken file is not
					// read again on every call.
					Loaded = true;
					MySaved = true;
					MyValues.Clear();
					string FileName = GetFilename();
					if (FileName != null) {
						if (File.Exists(FileName) == true) {
							try {
								XmlDocument NewDoc = new XmlDocument();
								NewDoc.LoadXml(Tools.Load(FileName));
								XmlNode NewNode = NewDoc.DocumentElement.FirstChild;


								// Each child node is a cookie value
								CookieValue NewValue;
								while (NewNode != null) {
									NewValue = new CookieValue(NewNode);

									// If it is valid and not expired then store it
									if (NewValue.Name != "" && NewValue.Expires >= DateTime.Today) {
										MyValues.Add(NewValue.Name, NewValue);
									}

									// Move onto the next value
									NewNode = NewNode.NextSibling;
								}															
							} catch {
							}
						}
					}
				}
			}

			// Return the name of the file used to store the cookie in
			private string GetFilename() {
				if (string.IsNullOrEmpty(MyMovie.Filename) == false) {
					string NewName = MyMovie.Filename;
					// The cookie file sits beside the movie, so "C:\Films\Intro.anim" gives
					// "C:\Films\Intro_Cookies.xml", and a name with no dot keeps its full text.
					int Pos = NewName.LastIndexOf('.');
					if (Pos == -1) {
						Pos = NewName.Length;
					}
					NewName = NewName.Substring(0, Pos) + "_Cookies.xml";
					return NewName;
				} else {
					// An unsaved movie has no file name, so its cookies live only in memory and
					// are never written.
					return null;
				}
			}

			// Test a cookie name is valid
			private bool TestName(string Name) {
				if (Name == null || Name == "") {
					throw new Exception("~ErrorCookieName");
				}
				for (int Loop = 0; Loop < Name.Length; Loop++) {
					char C = Name[Loop];
					// Only letters, digits and underscore are allowed, so a name can be written
					// into an attribute as it stands.
					if (char.IsLetterOrDigit(C) == false && C != '_') {
						throw new Exception("~ErrorCookieName");
					}
				}
				return true;
			}

			// Store a cookie
			public void SetCookie(string Name, string Text, int Days) {
				if (Text == null) {
					Text = "";
				}
				TestName(Name);
				int Size = Encoding.UTF8.GetByteCount(Text);
				// The size is counted in UTF-8 bytes and not characters, so at most 4095 bytes
				// fit.
				if (Size > 4 * 1024 - 1) {
					throw new Exception("~ErrorCookieToBig");
				}
				Load();

				// Check overflow
				if (MyValues.Count >= 19 && MyValues.ContainsKey(Name) == false) {
					throw new Exception("~ErrorCookiesFull");
				}

				// Remove any previous value
				if (MyValues.ContainsKey(Name) == true) {
					MyValues.Remove(Name);
				}

				// Save the value unless the days are negative
				if (Days > -1) {
					DateTime NewDate = DateTime.Today.AddDays(Days);
					MyValues.Add(Name, new CookieValue(Name, Text, NewDate));
				}

				// Mark Cookies at unsaved
				MySaved = false;
			}

			// Return a cookie, or null if it is not found
			public string GetCookie(string Name) {
				TestName(Name);
				Load();
				if (MyValues.ContainsKey(Name) == true) {
					CookieValue NewValue = MyValues[Name];
					// An expired entry is removed when it is read, but MySaved is left alone, so
					// it stays in the file until the next save.
					if (NewValue.Expires < DateTime.Today) {
						MyValues.Remove(Name);
						return null;
					} else { 
						return NewValue.Text;
					}
				} else {
					return null;
				}
			}

			// Remove a cookie
			public void RemoveCookie(string Name) {
				TestName(Name);
				Load();
				if (MyValues.ContainsKey(Name) == true) {
					MyValues.Remove(Name);
					MySaved = false;
				}
			}

			// Remove all the cookies
			public void DeleteAll() {
				MyValues.Clear();
				MySaved = false;
				Save();
			}

			// Save the cookies
			public void Save() {
				string FileName = GetFilename();
				if (FileName != null && MySaved == false) {
					// An empty set removes the file rather than writing an empty root element.
					if(MyValues.Count > 0) {
						StringBuilder NewValue = new StringBuilder();
						NewValue.Append("<Cookies>\r\n");
						foreach(KeyValuePair<string, CookieValue> O in MyValues) {
							NewValue.Append(O.Value.ToXML());
						}
						NewValue.Append("</Cookies>\r\n");
						try {
							Tools.Save(FileName, NewValue.ToString());
						} catch {
						}
					} else {
						if (File.Exists(FileName) == true) {
							try {
								File.Delete(FileName);
							}
							catch {
							}
						}
					}
				}
				// The flag is reset even when writing or deleting fails, so a failed save is not
				// tried again.
				MySaved = true;
			}
		}

		// Holds the values for a cookie
		struct CookieValue {
			public string Name;
			public string Text;
			public DateTime Expires;

			public CookieValue(string NewName, string NewText, DateTime NewExpires) {
				Name = NewName;
				Text = NewText;
				Expires = NewExpires;
			}

			// Load up from an XML node
			public CookieValue(XmlNode N) {
				Text = N.InnerText;
				if (N.Attributes["name"] != null) {
					Name = N.Attributes["name"].Value;
				} else {
					Name = "";
				}
				if (N.Attributes["expires"] != null) {
					Expires = Tools.StringToDateTime(N.Attributes["expires"].Value);
				} else {
					// Without an expires attribute the cookie lasts until the end of today.
					Expires = DateTime.Today;
				}
			}

			// Return the XML for this cookie
			public string ToXML() {
				return "\t<Cookie name=\"" + Tools.AttEncode(Name) + "\" expires=\"" + Tools.DateToString(Expires) + "\" >" + Tools.XmlEncode(Text) + "</Cookie>\r\n";
			}
		}
	} //Animation
}
