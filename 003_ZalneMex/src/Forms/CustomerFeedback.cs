/*
 * Runs a multi-page About/License dialog that moves the user through a license-text page, a
 * trial-or-activate choice, trial status, first-run interface setup, key entry, upgrade-key entry
 * and offline activation. The single field MyPage selects the page: MyNext_Click and
 * MyPrevious_Click change it and call SetPage, which hides every control, shows the ones for that
 * page and re-lays out, while OnResize places controls and OnRender paints each page's text.
 * Static Create keeps one shared instance, and M decides at startup whether the dialog needs to be
 * shown at all. Static A and D call the activation server over HTTP and read its XML reply. A
 * background probe started in the constructor and in SetAbout re-runs SetPage when the machine is
 * offline, so the offline-activation controls can appear.
 */
using System;
using System.IO;
using System.Xml;
using System.Net;
using System.Xml.Serialization;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Media;
using System.ComponentModel;
using System.Threading;

using ZalneMex.Render;
using ZalneMex.Controls;
using ZalneMex.Utilities;

using ZalneMex.Languages;

namespace ZalneMex.Forms
{
	/// <summary>
	/// The constructor passes false and the inverse of NewAbout to the RenderForm base; all paging
	/// logic below lives in this class.
	/// </summary>
	public class CustomerFeedback : RenderForm
	{
		#region Private Variables
			//Create Button
			private KInput MyK = new KInput();
			/// <summary>
			/// Upgrade-key input; OnResize gives it the same bounds as MyK, and SetPage shows it
			/// only on the UpLK page and MyK only on the LK page, so they never overlap on screen.
			/// </summary>
			private KInput MyU = new KInput();
			private DrarevexButton MyCopy = new DrarevexButton();
			private DrarevexButton MyPaste = new DrarevexButton();
			private DrarevexButton MyNext = new DrarevexButton();
			private DrarevexButton MyPrevious = new DrarevexButton();
			private DrarevexButton MyBuyNow = new DrarevexButton();
			private DrarevexButton MyD = new DrarevexButton();
			private DrarevexButton MyAOffline = new DrarevexButton();
			private DrarevexButton MyInternetSettings = new DrarevexButton();
			/// <summary>
			/// Starts true so offline-only controls stay hidden until CheckOnline, on a worker
			/// thread, finds both probes failing; SetPage and OnResize read it when choosing what
			/// to show.
			/// </summary>
			private bool IsOnline = true;
			private DrarevexRadioButton MyANow = new DrarevexRadioButton();
			private DrarevexRadioButton MyFreeT = new DrarevexRadioButton();
			private DrarevexRadioButton MyIDark = new DrarevexRadioButton();
			private DrarevexRadioButton MyILight = new DrarevexRadioButton();
			private DrarevexRadioButton MyLBeginner = new DrarevexRadioButton();
			private DrarevexRadioButton MyLIntermediate = new DrarevexRadioButton();
			private DrarevexRadioButton MyLPro = new DrarevexRadioButton();
			private LinkButton WebLink = new LinkButton();
			private LinkButton EMailLink = new LinkButton();
			/// <summary>
			/// Current page; every navigation step assigns it and then calls SetPage, and OnRender
			/// and the key handlers branch on it.
			/// </summary>
			private LPage MyPage;
			/// <summary>
			/// Read-only box holding the offline request text built from GetOfflinePC on the
			/// AOffline page.
			/// </summary>
			private TextBoxPlus MyGenText = new TextBoxPlus();
			/// <summary>
			/// Box where the user pastes the offline activation code that MyNext_Click checks on
			/// the AOffline page.
			/// </summary>
			private TextBoxPlus MyActiveText = new TextBoxPlus();
			/// <summary>
			/// Message from a failed GetT call; when it is non-empty the trial page draws the
			/// invalid-trial text instead of a day count.
			/// </summary>
			private string TError;
			/// <summary>
			/// True when opened as About; it changes button labels, skips the trial choice in
			/// navigation and hides the internet settings controls.
			/// </summary>
			private bool MyAbout;
			private PropertyChoice MyLanguages = new PropertyChoice();

			//User picked MyFreeT, but then went back or something, so remember
			private bool SetChoice;
		#endregion

		#region Create
			/// <summary>
			/// Returns the one shared dialog; a reused instance only runs SetAbout, which resets it
			/// to the Warning page, while the Disposed handler clears the static so the next call
			/// builds a new form.
			/// </summary>
			public static CustomerFeedback Create(bool NewAbout)
			{
				if (MyForm == null)
				{
					MyForm = new CustomerFeedback(NewAbout);
					MyForm.Disposed += new EventHandler(MyForm_Disposed);
				}
				else
					MyForm.SetAbout(NewAbout);
				return MyForm;
			}
			/// <summary>
			/// Clearing the static here stops Create from handing out a disposed form.
			/// </summary>
			private static void MyForm_Disposed(object sender, EventArgs e)
			{
				MyForm = null;
			}
			/// <summary>
			/// Re-prepares a reused form for About or License mode: starts a fresh connectivity
			/// probe, rebuilds the title with product name and major.minor version, relabels Next
			/// and returns to the Warning page.
			/// </summary>
			protected void SetAbout(bool NewAbout)
			{
				// Each call starts its own probe thread at below-normal priority; results land in
				// IsOnline and, if offline, trigger OnOffline.
				Thread A = SafeThread.Start(new VEmpty(CheckOnline));
				A.Priority = ThreadPriority.BelowNormal;

				MyAbout = NewAbout;
				Version VV = Tools.Version;
				if (NewAbout)
				{
					this.Text = SoftwareSettings.FullSoftwareName + " " + VV.Major + "." + VV.Minor + " " + Lang.Get("About");
				}
				else
					this.Text = SoftwareSettings.FullSoftwareName + " " + VV.Major + "." + VV.Minor + " " + Lang.Get("License");
				// Beta builds get the suffix after the base title is built, so it always ends the
				// caption.
				if (Tools.IsBeta)
					this.Text += " [Beta]";
				
				if (MyAbout)
					MyNext.Text = new LangText("~License");
				else 
					MyNext.Text = new LangText("~Agree");

				// A reopened dialog always starts again at the Warning page, whatever page it was
				// left on.
				MyPage = LPage.Warning;
				this.SetPage();
			}
		#endregion
		
		#region Constructor
			/// <summary>
			/// Builds every control once, hidden, and wires its handlers; SetPage later only
			/// toggles visibility. It also reads the trial value into static T, subscribes to
			/// language and interface-size events and records which mode was opened.
			/// </summary>
			public CustomerFeedback(bool NewAbout) : base(false, !NewAbout)
			{
				Thread A = SafeThread.Start(new VEmpty(CheckOnline));
				A.Priority = ThreadPriority.BelowNormal;

				MyAbout = NewAbout;
				this.Icon = ImageManager.GetIconFromImage("Info");

				Version VV = Tools.Version;
				if (NewAbout)
					this.Text = Lang.Get("About");
				else 
					this.Text = Lang.Get("License");

				if (Tools.IsBeta)
					this.Text += " [Beta]";

					Controls.Add(WebLink);
						WebLink.Text = new LangText("www.SyvoVan.example");
						WebLink.Url = "http://www.SyvoVan.example";
					Controls.Add(EMailLink);
						EMailLink.Text = new LangText("info@SyvoVan.example");
						EMailLink.Url = "mailto:info@SyvoVan.example";
					Controls.Add(MyK); 
						MyK.OnTextChanged += new VObject(MyKey_OnTextChanged);
						MyK.OnSubmit += new VObject(MyKey_OnSubmit);
						// Preloads the stored key so the LK page shows the current license.
						MyK.Text = SoftwareSettings.LK;
					Controls.Add(MyU);
						MyU.OnTextChanged += new VObject(MyUpKey_OnTextChanged);
						MyU.OnSubmit += new VObject(MyUpKey_OnSubmit);
						MyU.Text = SoftwareSettings.UpLK;
						MyU.Visible = false;
					Controls.Add(MyCopy);
					Controls.Add(MyPaste);
						MyCopy.Text = new LangText("~Copy");
						MyPaste.Text = new LangText("~Paste");
						MyCopy.Click += new VObject(MyCopy_Click);
						MyPaste.Click += new VObject(MyPaste_Click);
						MyCopy.Visible = false;
						MyPaste.Visible = false;
					Controls.Add(MyPrevious);
						MyPrevious.Text = new LangText("~Previous");
					Controls.Add(MyNext);
					Controls.Add(MyFreeT);
					Controls.Add(MyANow);
					Controls.Add(MyBuyNow);

					Controls.Add(MyIDark); 
					Controls.Add(MyILight);
					Controls.Add(MyLBeginner);
					Controls.Add(MyLIntermediate);
					Controls.Add(MyLPro);

					MyIDark.Visible = false;
					MyILight.Visible = false;
					MyLBeginner.Visible = false;
					MyLIntermediate.Visible = false;
					MyLPro.Visible = false;

					MyIDark.Click += new VObject(MyIDark_Click);
					MyILight.Click += new VObject(MyILight_Click);
					MyLBeginner.Click += new VObject(MyLBeginner_Click);
					MyLIntermediate.Click += new VObject(MyLIntermediate_Click);
					MyLPro.Click += new VObject(MyLPro_Click);

					// Radio defaults mirror the current settings; for example InterfaceSize 5
					// checks Beginner, 3 or 4 checks Intermediate, and 1 or 2 checks Pro.
					MyIDark.Checked = ArtColors.Interface == Interfaces.Dark;
					MyILight.Checked = ArtColors.Interface == Interfaces.Light;

					MyLBeginner.Checked = Art.InterfaceSize > 4;
					MyLIntermediate.Checked = Art.InterfaceSize >= 3 && Art.InterfaceSize <= 4;
					MyLPro.Checked = Art.InterfaceSize < 3;

					// The internet settings button is added only in License mode; its bounds and
					// text are still set in both modes.
					if (!NewAbout)
						Controls.Add(MyInternetSettings);
					Controls.Add(MyAOffline);
					Controls.Add(MyD);
						MyInternetSettings.Text = new LangText("~InternetSettings");
						MyAOffline.Text = new LangText("~ActivateOffline");

						MyNext.EnabledChanged += new VObject(MyNext_EnabledChanged);
						MyK.Visible = false;
						MyPrevious.Visible = false;
						MyBuyNow.Visible = false;
						MyD.Visible = false;
						MyD.Text = new LangText("~Deactivate");
						MyD.Click += new VObject(MyD_Click);
						MyAOffline.Visible = false;
						MyAOffline.Click += new VObject(MyAOffline_Click);
						MyInternetSettings.Visible = false;
						MyInternetSettings.Click += new VObject(MyInternetSettings_Click);

						MyBuyNow.Text = new LangText("~BuyNow");
						MyFreeT.Text = (string)new LangText("~FreeTrial");
						MyFreeT.Visible = false;
						MyFreeT.Click += new VObject(MyFreeTrial_Click);
						MyANow.Text = (string)new LangText("~Activate");
						MyANow.Visible = false;
						MyANow.Click += new VObject(MyANow_Click);
						MyPrevious.Click += new VObject(MyPrevious_Click);
						MyNext.Click += new VObject(MyNext_Click);
						MyBuyNow.Click += new VObject(MyBuyNow_Click);
						MyNext.Focus();
					Controls.Add(MyGenText);
						MyGenText.Multiline = true;
						MyGenText.Visible = false;
						MyGenText.ReadOnly = true;
					Controls.Add(MyActiveText);
						MyActiveText.Visible = false;
						MyActiveText.TextChanged += new VObject(MyActiveText_TextChanged);
						MyGenText.GotFocus += new VObject(MyGenText_GotFocus);

				//Start Text
				if (MyAbout)
					MyNext.Text = new LangText("~License");
				else 
					MyNext.Text = new LangText("~Agree");
				//Position Box
				SetInnerSize(SoftwareSettings.DialogSize);

				// About mode opens centred on its parent, License mode uses Center instead.
				if (NewAbout)
					CenterParent();
				else
					Center(); 

				//Get Focus
				this.TopMost = true;
				this.TopMost = false;

				// If reading the trial value throws, T becomes -1, which disables the free-trial
				// radio on TChoice and hides Next on the trial page, and the message is kept for
				// OnRender.
				try
				{
					T = SoftwareSettings.GetT();
				}
				catch (Exception E)
				{ 
					TError = E.Message;
					T = -1;
				}

				MyLanguages.ShowName = false;
				Controls.Add(MyLanguages);
				MyLanguages.Name = new LangText("~Language");
				MyLanguages.Sort = true;
				MyLanguages.Choice = Lang.GetLoadedNames();
				// Selects the entry matching the current language; MyLanguages_OnChanged maps the
				// chosen text back to the enum.
				MyLanguages.Value = DalreTo.Language.ToString();
				MyLanguages.OnChanged += new VObject(MyLanguages_OnChanged);

				// Only License mode listens for DalreTo.OnChanged; both modes retitle on a
				// language change.
				DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);
				if (!NewAbout)
					DalreTo.OnChanged += new VEmpty(DalreTo_OnChanged);

				// A trial start is recorded only when the trial value is valid and the product is
				// not already activated; otherwise the plain License event is recorded.
				if (NewAbout)
				{
					Tools.Track(Tools.PlatformCode + "About");
				}
				else if (T > -1 && !SoftwareSettings.HA)
					Tools.Track(Tools.PlatformCode + "TrialLicense," + T + "," + TError);
				else
					Tools.Track(Tools.PlatformCode + "License");

				Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
			}

			/// <summary>
			/// The three layout radios are kept exclusive by hand: each click unchecks the other
			/// two.
			/// </summary>
			private void MyLPro_Click(object Value)
			{
				MyLBeginner.Checked = false;
				MyLIntermediate.Checked = false;
			}

			private void MyLBeginner_Click(object Value)
			{
				MyLPro.Checked = false;
				MyLIntermediate.Checked = false;
			}

			private void MyLIntermediate_Click(object Value)
			{
				MyLPro.Checked = false;
				MyLBeginner.Checked = false;
			}
			
			/// <summary>
			/// Dark and Light are kept exclusive the same way.
			/// </summary>
			private void MyILight_Click(object Value)
			{
				MyIDark.Checked = false;
			}

			private void MyIDark_Click(object Value)
			{
				MyILight.Checked = false;
			}

			/// <summary>
			/// Interface size changes control metrics, so the layout is recomputed.
			/// </summary>
			private void Art_OnInterfaceSizeChanged()
			{
				OnResize(null);
			}
		#endregion

		/// <summary>
		/// Runs on a worker thread: probes the product server first and a second, public site only
		/// if that fails. Only the offline result acts, calling OnOffline on the UI thread through
		/// Invoke; any exception, such as the form closing between the check and the Invoke, is
		/// swallowed.
		/// </summary>
		private void CheckOnline()
		{
			string Message = "";
			bool Online = Tools.InternetCheckConnection("http://www.SyvoVan.example/Xml.aspx?Task=Hello", false, ref Message);
			if (!Online)
				Online = Tools.InternetCheckConnection("http://www.google.com", false, ref Message);
			IsOnline = Online;
			if (!IsOnline && !this.IsDisposed)
			{
				try
				{
					//If result came in after modal complete
					if (InvokeRequired)
						this.Invoke(new VEmpty(OnOffline));
					else
						OnOffline();
				}
				catch {}
			}
		}

		/// <summary>
		/// Re-runs SetPage so AOffline can become visible on the LK and UpLK pages, then re-lays
		/// out, because OnResize gives the offline button bounds only while offline and visible.
		/// </summary>
		private void OnOffline()
		{
			this.SetPage();
			this.OnResize(null);
			Invalidate();
		}

		/// <summary>
		/// The event may fire off the UI thread; the handler re-invokes itself on the UI thread
		/// before refreshing.
		/// </summary>
		private void DalreTo_OnChanged()
		{
			//Back on main thread..
			if (InvokeRequired)
				this.Invoke(new VEmpty(DalreTo_OnChanged));
			else
				DalreTo.Refresh();
		}

		/// <summary>
		/// Rebuilds the title in the new language; unlike SetAbout it uses only the short About or
		/// License text without product name or version.
		/// </summary>
		private void DalreTo_OnLanguageChanged()
		{
			Version VV = Tools.Version;
			if (MyAbout)
				this.Text = Lang.Get("About");
			else 
				this.Text = Lang.Get("License");

			if (Tools.IsBeta)
				this.Text += " [Beta]";
			Invalidate();
		}

		/// <summary>
		/// Loaded language names may contain spaces while enum names do not, so "Some Name" is
		/// parsed as "SomeName"; a name that fails to parse leaves the language unchanged.
		/// </summary>
		private void MyLanguages_OnChanged(object Value)
		{
			try
			{
				DalreTo.Language = (LanguageNames) Enum.Parse(typeof(LanguageNames), MyLanguages.Value.Replace(" ", ""));
			}
			catch {}
		}

		/// <summary>
		/// Records the language in effect when the dialog closes, whichever button closed it.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			Tools.Track(Tools.PlatformCode + "Language," + DalreTo.Language);
			base.OnClosing (e);
		}

		/// <summary>
		/// Any non-empty paste enables Next; the real validation happens in MyNext_Click.
		/// </summary>
		private void MyActiveText_TextChanged(object sender)
		{
			if (!string.IsNullOrEmpty(MyActiveText.Text))
				MyNext.Enabled = true;
			else
				MyNext.Enabled = false;
		}

		/// <summary>
		/// Selecting the whole request text on focus lets the user copy it in one step.
		/// </summary>
		private void MyGenText_GotFocus(object sender)
		{
			MyGenText.SelectionStart = 0;
			MyGenText.SelectionLength = MyGenText.Text.Length;
		}

		/// <summary>
		/// Replaces the activation box with clipboard text and re-runs the enable check directly;
		/// non-text clipboard content is ignored.
		/// </summary>
		private void MyPaste_Click(object Value)
		{
			if (Clipboard.ContainsText())
			{
				MyActiveText.Text = Clipboard.GetText();
				MyActiveText_TextChanged(null);
			}
		}

		private void MyCopy_Click(object Value)
		{
			Clipboard.SetText(MyGenText.Text);
		}

		/// <summary>
		/// On the LK page of a major version above 1, a key whose HS value is 2 is sent to the
		/// upgrade page first; every other case goes straight to the offline page.
		/// </summary>
		private void MyAOffline_Click(object Value)
		{
			if (MyPage == LPage.LK && Tools.Version.Major > 1)
			{
				int MyS = SoftwareSettings.HS(MyK.Text);
				if (MyS == 2)
				{
					//Try Upgrade
					MyPage = LPage.UpLK;
					this.SetPage();
					return;
				}
			}
			MyPage = LPage.AOffline;
			this.SetPage();
		}

		/// <summary>
		/// Opens the proxy/connection settings modally over this dialog.
		/// </summary>
		private void MyInternetSettings_Click(object Value)
		{
			InternetSettingsForm MyInternetS = InternetSettingsForm.Create();
			MyInternetS.ShowDialog(this);
		}

		/// <summary>
		/// Enter in the key box acts as Next only when the key passes HC.
		/// </summary>
		private void MyKey_OnSubmit(object Value)
		{
			if (SoftwareSettings.HC(MyK.Text))
				MyNext_Click(null);
		}

		/// <summary>
		/// Same for the upgrade box, using HCO.
		/// </summary>
		private void MyUpKey_OnSubmit(object Value)
		{
			if (SoftwareSettings.HCO(MyU.Text))
				MyNext_Click(null);
		}

		/// <summary>
		/// Repaints so page drawings that depend on button state are refreshed.
		/// </summary>
		private void MyNext_EnabledChanged(object sender)
		{
			Invalidate();
		}

		#region Main Functions
			/// <summary>
			/// Startup gate; returns true without showing anything when already activated, when
			/// Activate.xml auto-activation succeeds, or when the trial is running and the dialog
			/// was seen recently enough. Otherwise it shows the dialog modally and returns true
			/// only for DialogResult.OK.
			/// </summary>
			public bool M()
			{
				Tools.FileManagerChecking = true;

				if (SoftwareSettings.HA)
				{
					Tools.FileManagerMonitoring = true;
					Tools.Track(Tools.PlatformCode + "Start," + SoftwareSettings.LK);
					return true;
				}

				if (AutoA())
                {
					Tools.FileManagerMonitoring = true;
					Tools.Track(Tools.PlatformCode + "Start," + SoftwareSettings.LK);
					return true;
                }

				// If GetT throws, MyT stays -1 and the dialog is shown.
				int MyT = -1;
				try
				{
					MyT = SoftwareSettings.GetT();
				}
				catch {}
				if (MyT > 0)
				{
					// With no stored date, the default far-past date makes DaysFrom large, so only
					// the last clause can skip the dialog.
					DateTime LastTrialDate = Tools.StringToDateTime(SoftwareSettings.GetGlobalString("LastTrialDate", "2000.01.01 00:00:00"));
					int DaysFrom = (int)(DateTime.Now.Date - LastTrialDate.Date).TotalDays;
					// The dialog is skipped more often the longer the trial has left. For example,
					// MyT 12 shown 3 days ago passes the second clause (DaysFrom under 5, MyT over
					// 3); MyT 2 shown 3 days ago fails every clause and shows the dialog; DaysFrom
					// 0 always skips it. LastTrialDate is written by the trial page's Next.
					if (DaysFrom == 0 || (DaysFrom >= 1 && DaysFrom < 5 && MyT > 3) || (DaysFrom >= 2 && DaysFrom < 15 && MyT > 10) || (MyT > 30 && DaysFrom > 30 && DaysFrom < 1000))
					{
						Tools.FileManagerMonitoring = true;
						return true;
					}
					else
						return this.ShowDialog() == DialogResult.OK;
				}
				else
					return this.ShowDialog() == DialogResult.OK;
			}

			/// <summary>
			/// Silent activation from an optional Activate.xml next to the executable, or in
			/// Resources instead of MonoBundle on Mac. It reads key and upgrade child elements of
			/// an activate root, strips dashes, calls A with no parent form and on success saves
			/// key, version, spec and upgrade code. Any exception gives false.
			/// </summary>
			private bool AutoA()
			{
				//Optional File
				try
				{
					string OpenPath = null;
					if (Tools.IsRunningOnMac)
						OpenPath = Path.GetDirectoryName(SystemInformation.ExecutablePath).Replace("MonoBundle", "Resources") + Path.DirectorySeparatorChar + "Activate.xml";
					else
						OpenPath = Path.GetDirectoryName(SystemInformation.ExecutablePath) + Path.DirectorySeparatorChar + "Activate.xml";
					if (!File.Exists(OpenPath))
						return false;
					
                    XmlDocument AUXml = new XmlDocument();
					AUXml.LoadXml(Tools.Load(OpenPath));

					// Root and child names are compared lower-cased, so case does not matter; any
					// other root returns false.
					if (AUXml.DocumentElement != null && Tools.StringToLower(AUXml.DocumentElement.Name) == "activate")
					{
						string KeyCode = null, UPCode = null;
						for (XmlNode N = AUXml.DocumentElement.FirstChild; N != null; N = N.NextSibling)
						{
							switch (Tools.StringToLower(N.Name))
							{
								// "ABCD-EFGH-IJKL" becomes "ABCDEFGHIJKL"; unknown child elements
								// are ignored, and without a key element KeyCode stays null and,
								// if it gets as far as A, the Split there throws into the catch.
								case "key" : KeyCode = N.InnerText.Trim().Replace("-", ""); break;
								case "upgrade" : UPCode = N.InnerText.Trim().Replace("-", ""); break;
							}
						}
						// For major versions above 1, a key whose HS value is even and at most 14
						// is not activated here unless an upgrade code is supplied; those keys go
						// through the upgrade page instead.
						if (Tools.Version.Major > 1)
						{
							int MyS = SoftwareSettings.HS(KeyCode);
							if (MyS % 2 == 0 && MyS <= 14 && string.IsNullOrEmpty(UPCode))
							{
								Tools.WriteLine("Auto Up");
								return false;
							}
						}

						Tools.WriteLine("Auto " + KeyCode + "," + UPCode);

						int V = 0, S = 0;
						if (A(null, KeyCode, UPCode, ref V, ref S))
						{
							// The version and spec written here are whatever A read from the
							// server reply, or 0 if the reply lacked them.
							SoftwareSettings.SetLK(KeyCode, V, S);
							SoftwareSettings.SetUpLK(UPCode);
							SoftwareSettings.SaveGlobal();
							return true;
						}
					}
					else
						return false;
				}
				catch {}
				return false;
                    
			}
		#endregion

		#region D
			/// <summary>
			/// Asks the server to release the stored key; only when D returns true are the key and
			/// upgrade key cleared locally, saved and the page redrawn.
			/// </summary>
			private void MyD_Click(object Value)
			{
				if (SoftwareSettings.LK != null && D(this, SoftwareSettings.LK))
				{
					SoftwareSettings.SetLK(null, 0, 0);
					SoftwareSettings.SetUpLK(null);
					SoftwareSettings.SaveGlobal();
					this.SetPage();
				}
			}

			/// <summary>
			/// Live validation while typing on the LK page; the offline button follows Next, so it
			/// only works with a well-formed key.
			/// </summary>
			private void MyKey_OnTextChanged(object Value)
			{
				if (MyPage == LPage.LK)
				{
					MyNext.Enabled = SoftwareSettings.HC(MyK.Text);
					MyAOffline.Enabled = MyNext.Enabled;
				}
			}

			/// <summary>
			/// The upgrade key must pass HCO and differ from the main key, for example equal texts
			/// keep Next disabled.
			/// </summary>
			private void MyUpKey_OnTextChanged(object Value)
			{
				if (MyPage == LPage.UpLK)
				{
					MyNext.Enabled =  (MyU.Text != MyK.Text && SoftwareSettings.HCO(MyU.Text));
					MyAOffline.Enabled = MyNext.Enabled;
				}
			}
		#endregion

		/// <summary>
		/// Opens the purchase page in the browser; beta builds append the major version to the
		/// price parameter. Any exception from building the Uri or launching is shown in a message
		/// box.
		/// </summary>
		private void MyBuyNow_Click(object Value)
		{
			try
			{
				if (Tools.IsBeta)
					Tools.OpenWebBrowser(new Uri("http://www.syvovan.example?S=" + SoftwareSettings.SoftwareName + "&P=" + SoftwareSettings.SoftwareName + "Price" + Tools.Version.Major + "&Language=" + DalreTo.Language));
				else
					Tools.OpenWebBrowser(new Uri("http://www.syvovan.example?S=" + SoftwareSettings.SoftwareName + "&P=" + SoftwareSettings.SoftwareName + "Price&Language=" + DalreTo.Language));
			}
			catch (Exception E)
			{
				MessageForm.Show(this, E.Message, Lang.Get("BuyNow"), "Error", MessageBoxButtons.OK);
			}
		}

		#region SetPage
		/// <summary>
		/// Rendering is off while every control is hidden and the page's set is shown, then
		/// invalidated and re-laid out before rendering resumes, so the window does not paint
		/// half-updated states. A page missing from the switch leaves everything hidden.
		/// </summary>
		private void SetPage()
		{
			Rendering = false;
			WebLink.Visible = false;
			EMailLink.Visible = false;
			MyCopy.Visible = false;
			MyPaste.Visible = false;
			MyGenText.Visible = false;
			MyActiveText.Visible = false;
			MyPrevious.Visible = false;
			MyK.Visible = false;
			MyU.Visible = false;
			MyBuyNow.Visible = false;
			MyFreeT.Visible = false;
			MyANow.Visible = false;
			MyD.Visible = false;
			MyAOffline.Visible = false;
			MyInternetSettings.Visible = false;
			MyLanguages.Visible = false;
			MyNext.Visible = false;
			MyIDark.Visible = false;
			MyILight.Visible = false;
			MyLBeginner.Visible = false;
			MyLIntermediate.Visible = false;
			MyLPro.Visible = false;

			switch (MyPage)
			{
				// First-run interface setup; Next here finishes the trial start.
				case LPage.Interface: 
					MyIDark.Visible = true;
					MyILight.Visible = true;
					MyLBeginner.Visible = true;
					MyLIntermediate.Visible = true;
					MyLPro.Visible = true;
					MyNext.Visible = true;
					MyNext.Enabled = true;
					MyPrevious.Visible = true;
					MyPrevious.Enabled = true;
					MyNext.Text = new LangText("~StartTrial");
					break;
					
				case LPage.TChoice: 
					MyFreeT.Visible = true;
					// Free trial can be chosen only when T is valid (not -1); otherwise the
					// default pick falls to Activate.
					MyFreeT.Enabled = T > -1;
					MyANow.Visible = true;
					MyBuyNow.Visible = true;
				
					if (!SetChoice)
					{
						if (MyFreeT.Enabled)
							MyFreeT.Checked = true;
						else
							MyANow.Checked = true;
						SetChoice = true;
					}
					MyNext.Visible = true;
					MyNext.Enabled = true;
					MyPrevious.Visible = true;
					MyPrevious.Enabled = true;
					MyNext.Text = new LangText("~Continue");
					break;
				// Start page: license text with language choice and contact links; Next reads
				// License in About mode and Agree in License mode.
				case LPage.Warning : 
					MyLanguages.Visible = true;
					MyNext.Visible = true;
					MyNext.Enabled = true;
					WebLink.Visible = true;
					EMailLink.Visible = true; 
					if (MyAbout)
						MyNext.Text = new LangText("~License");
					else
						MyNext.Text = new LangText("~Agree");
					MyNext.Focus();
					break;
				case LPage.UpLK :
					MyPrevious.Visible = true;
					MyU.Visible = true;
					// Once activated, the upgrade box is read-only and focus goes to Previous.
					MyU.Enabled = !SoftwareSettings.HA;
					MyNext.Visible = true;
					MyInternetSettings.Visible = !MyAbout;
					// Offline activation appears only when not activated and both connectivity
					// probes failed, and it is usable only when the upgrade key itself would
					// enable Next.
					MyAOffline.Visible = !SoftwareSettings.HA && !IsOnline;
					MyNext.Enabled = (SoftwareSettings.HCO(MyU.Text) && MyU.Text != MyK.Text);
					MyNext.Text = new LangText("~Upgrade");
					MyAOffline.Enabled = !IsOnline && MyNext.Enabled;
					if (MyU.Enabled)
						MyU.Focus();
					else
						MyPrevious.Focus();
					break;
				case LPage.LK : 
					MyPrevious.Visible = true;
					MyK.Visible = true;
					MyK.Enabled = !SoftwareSettings.HA;
					MyBuyNow.Visible = !SoftwareSettings.HA;
					MyInternetSettings.Visible = !MyAbout;
					MyAOffline.Visible = !SoftwareSettings.HA && !IsOnline;
					// An activated product shows Deactivate instead of Buy Now, and Next is hidden
					// in About mode or becomes Continue in License mode.
					MyD.Visible = SoftwareSettings.HA;
					if (MyK.Enabled)
						MyK.Focus();
					else
						MyPrevious.Focus();
					MyNext.Visible = true;
					if (SoftwareSettings.HA)
					{
						MyNext.Visible = !MyAbout;
						MyNext.Text = new LangText("~Continue");
					}
					else
					{
						MyNext.Enabled = SoftwareSettings.HC(MyK.Text);
						MyNext.Text = new LangText("~Activate");
						MyAOffline.Enabled = !IsOnline && MyNext.Enabled;
					}
					break;
				case LPage.T : 
					MyPrevious.Visible = true;
					MyBuyNow.Visible = true;
					// Next is hidden when T is negative, so an unreadable trial cannot be started;
					// its label depends on whether the interface page was ever completed.
					MyNext.Visible = T >= 0;
					MyNext.Enabled = true;
					MyNext.Focus();
					if (SoftwareSettings.GetBoolean("InterfaceChoiceShown", false))
						MyNext.Text = new LangText("~StartTrial");
					else
						MyNext.Text = new LangText("~Continue");
					break;
				case LPage.AOffline : 
					MyGenText.Visible = true;
					MyActiveText.Visible = true;
					MyPrevious.Visible = true;
					MyCopy.Visible = true;
					MyPaste.Visible = true;
					// The request shown to the user is GetOfflinePC passed through Tools.Mix;
					// MyNext_Click recomputes GetOfflinePC itself when checking the reply.
					MyGenText.Text = "[License: " + Tools.Mix(GetOfflinePC()) + " ]";
					MyGenText.Focus();
					MyGenText.SelectionStart = 0;
					MyGenText.SelectionLength = MyGenText.SelectionLength;
					MyNext.Text = new LangText("~Activate");
                    MyNext.Enabled = SoftwareSettings.HC(MyActiveText.Text);
					MyNext.Visible = true;
					break;
			}
			AddInvalidate();
			this.OnResize(null);
			Rendering = true;
		}

		/// <summary>
		/// Builds the machine description used for offline activation as comma-separated fields:
		/// key (plus "|" and upgrade key on major versions above 1), LCode, major version, PC name,
		/// organization, culture name, Windows id and MAC. Commas are stripped from the free-text
		/// fields so the separators stay unambiguous.
		/// </summary>
		private string GetOfflinePC()
		{
			string pc = RemoveComma(MyK.Text);
			// An empty but non-null upgrade text still adds the bar, giving "KEY|" rather than
			// "KEY".
			if (MyU.Text != null && Tools.Version.Major > 1)
				pc += "|" + RemoveComma(MyU.Text);
			pc += "," + SoftwareSettings.LCode + "," + Tools.Version.Major + "," + RemoveComma(SoftwareSettings.PCName) + "," + RemoveComma(SoftwareSettings.PCOrganization) + "," + RemoveComma(System.Globalization.CultureInfo.CurrentCulture.EnglishName);
			pc += "," + Reg.ReadWindowsId();
			string MyMac = Reg.ReadMacAddress();
			pc += "," + MyMac;
			return pc;
		}
		#endregion

		#region Free Trial
			private void MyFreeTrial_Click(object Value)
			{
				MyANow.Checked = false;
			}

			private void MyANow_Click(object Value)
			{
				MyFreeT.Checked = false;
			}
		#endregion

		/// <summary>
		/// Null and empty strings are returned unchanged; otherwise every comma is removed, for
		/// example "A,B" becomes "AB".
		/// </summary>
		private string RemoveComma(string Text)
		{
			if (string.IsNullOrEmpty(Text))
				return Text;
			else
				return Text.Replace(",", "");
		}		


		/// <summary>
		/// Back navigation; Warning has no entry, so Previous does nothing there. LK returns to
		/// Warning in About mode and to TChoice otherwise, mirroring how Next reached it.
		/// </summary>
		private void MyPrevious_Click(object Value)
		{
			switch (MyPage)
			{
				case LPage.Interface : 
					MyPage = LPage.T;
					SetPage();
					break;
				case LPage.LK : 
					if (MyAbout)
						MyPage = LPage.Warning;
					else
						MyPage = LPage.TChoice;
					SetPage();
					break;
				case LPage.TChoice : 
					MyPage = LPage.Warning;
					SetPage();
					break;
				case LPage.UpLK :
					MyPage = LPage.LK;
					SetPage();
					break;
				case LPage.T : 
					MyPage = LPage.TChoice;
					SetPage();
					break;
				case LPage.AOffline :
					MyPage = LPage.LK;
					SetPage();
					break;
			}
		}


		/// <summary>
		/// Forward navigation and the action of each page: Interface saves appearance and closes,
		/// TChoice and Warning only move on, T starts the trial, UpLK and LK activate online, and
		/// AOffline checks a pasted code locally.
		/// </summary>
		private void MyNext_Click(object Value)
		{
			switch (MyPage)
			{
					//*******
					//	Interface
					//*******
				case LPage.Interface : 
					if (MyILight.Checked)
					{
						ArtColors.Interface = Interfaces.Light;
						SoftwareSettings.SetString("Interface", "Light");
					}
					else
					{
						ArtColors.Interface = Interfaces.Dark;
						SoftwareSettings.SetString("Interface", "Dark");
					}

					// The size is changed only when the current value lies outside the chosen
					// band; for example 4 with Intermediate stays 4, while 4 with Beginner becomes
					// 5 with big text icons.
					if (MyLBeginner.Checked)
					{
						if (Art.InterfaceSize < 5)
						{
							Art.InterfaceSize = 5;
							ArtColors.ToolbarIcons = ToolbarIcons.IconsBigText;
                        }
                    }
					else if (MyLIntermediate.Checked)
					{
						if (Art.InterfaceSize < 3 || Art.InterfaceSize > 4)
						{
							Art.InterfaceSize = 3;
							ArtColors.ToolbarIcons = ToolbarIcons.IconsBigText;
                        }
                    }
					else
					{
						if (Art.InterfaceSize > 2)
						{
							Art.InterfaceSize = 1;
							ArtColors.ToolbarIcons = ToolbarIcons.IconsSmallNoText;
						}
					}

					SoftwareSettings.SetString("ToolbarIcons", ArtColors.ToolbarIcons.ToString());
					// Marks the interface page as done, so later trial-page visits label Next
					// StartTrial and close directly.
					SoftwareSettings.SetBoolean("InterfaceChoiceShown", true);
					SoftwareSettings.Save();
					this.DialogResult = DialogResult.OK;
					Tools.FileManagerMonitoring = true;
					this.Close();
					break;
					//*******
					//	TChoice
					//*******
				case LPage.TChoice : 
					if (MyFreeT.Checked)
					{
						MyPage = LPage.T;
					}
					else
					{
						MyPage = LPage.LK;
					}
					SetPage();
					break;
					//*******
					//	Warning
					//*******
				case LPage.Warning : 
					if (MyAbout)
					{
						MyPage = LPage.LK;
					}
					else
					{
						MyPage = LPage.TChoice;
					}
					SetPage();
					break;
					//*******
					//	Continue Test
					//*******
				case LPage.T : 
					// Today's date feeds M's decision on when the dialog may be skipped on later
					// starts.
					SoftwareSettings.SetGlobalString("LastTrialDate", Tools.DateTimeToString(DateTime.Now.Date));
					SoftwareSettings.SaveGlobal();
					if (SoftwareSettings.GetBoolean("InterfaceChoiceShown", false))
					{
						SoftwareSettings.Save();
						this.DialogResult = DialogResult.OK;
						Tools.FileManagerMonitoring = true;
						this.Close();
					}
					else
					{
						MyPage = LPage.Interface;
						SetPage();
					}
					break;
					//*******
					//	Upgrade
					//*******
				case LPage.UpLK :
					//Upgrade
					if (!SoftwareSettings.HA && MyU.Text.Length == 12 && MyK.Text != MyU.Text)
					{
						int V = 0, S = 0;
						// On failure A has already shown its message, so the page stays as it is
						// for another try.
						if (A(this, MyK.Text, MyU.Text, ref V, ref S))
						{
							SoftwareSettings.SetLK(MyK.Text, V, S);
							SoftwareSettings.SetUpLK(MyU.Text);
							SoftwareSettings.SaveGlobal();
							// Success returns to the LK page, which now renders in its activated
							// form.
							MyPage = LPage.LK;
							SetPage();
							SystemSounds.Exclamation.Play();
						}
					}
					else
					{
						//Just close
						DialogResult = DialogResult.OK;
						Close();
					}
					break;
					//*******
					//	Registered
					//*******
				case LPage.LK :
					//Register Code
					if (!SoftwareSettings.HA && MyK.Text.Length == 12)
					{
						int V = 0, S = 0;
						if (Tools.Version.Major > 1)
						{
							int MyS = SoftwareSettings.HS(MyK.Text);
							// For major versions above 1, keys with an even HS value of at most 14
							// need an upgrade key, so the user is sent to the UpLK page first.
							if (MyS % 2 == 0 && MyS <= 14)
							{
								MyPage = LPage.UpLK;
								this.SetPage();
								return;
							}
						}
						if (A(this, MyK.Text, null, ref V, ref S))
						{
							SoftwareSettings.SetLK(MyK.Text, V, S);
							SoftwareSettings.SaveGlobal();
							this.SetPage();
							SystemSounds.Exclamation.Play();
						}
					}
					else
					{
						//Just close
						DialogResult = DialogResult.OK;
						Close();
					}
					break;
					//*******
					//	Active Code
					//*******
				case LPage.AOffline :
					// The expected code suffix is derived from the machine string: each char code
					// times its 1-based position is summed, then the integer square root is taken.
					// For "AB": 65*1 + 66*2 = 197, sqrt gives 14.
					string PC = GetOfflinePC();
					long Num = 0;
					for (int i = 0; i < PC.Length; i++)
						Num = Num + (PC[i] * (i + 1));
					Num = (int) Math.Sqrt((double) (Num));
					string Ch = Num.ToString();
					string R = null;
					for (int i = 0; i < Ch.Length; i++)
					{
						// Each decimal digit is shifted by 17, so '0' (48) becomes 'A' (65) and
						// '9' becomes 'J'; 14 gives "BE".
						R += (char) (17 + Ch[i]);
					}
					string Key = MyActiveText.Text.Trim().ToUpper();
					if (Key.Length > 3)
					{
						// The first two letters give V and S and the next two form M as two
						// base-10 digits, all as offsets from 'A'; for example "CF" gives V 2 and
						// S 5, and "BD" gives M 13.
						int V = Key[0] - 65;
						int S = Key[1] - 65;
						int M = (10 * (Key[2] - 65)) + (Key[3] - 65);
						// The code must end with the derived suffix and satisfy (V + M) % 10 == S;
						// with V 2 and M 13, 15 % 10 = 5 matches S 5.
						if (Tools.StringToUpper(Key.Trim()).EndsWith(R) && ((V + M) % 10) == S)
						{
							// V is stored as the version and M as the spec; S is only a check
							// digit. Whether the product counts as activated is then read back
							// from HA.
							SoftwareSettings.SetLK(MyK.Text, V, M);
							SoftwareSettings.SaveGlobal();
							if (SoftwareSettings.HA && SoftwareSettings.LK != null)
							{
								MyPage = LPage.LK;
								SetPage();
								System.Media.SystemSounds.Exclamation.Play();
								Tools.Track(Tools.PlatformCode + "ActivateOffline");
							}
							else
							{
								Tools.Track(Tools.PlatformCode + "ActivateOfflineFailed," + MyK.Text);
								MessageForm.Show(this, Lang.Get("ErrorActivateInvalid"), Lang.Get("Activate"), "Alert", MessageBoxButtons.OK);
							}
						}
						else
							MessageForm.Show(this, Lang.Get("ErrorActivateInvalid"), Lang.Get("Activate"), "Alert", MessageBoxButtons.OK);
					}
					else
						MessageForm.Show(this, Lang.Get("ErrorActivateInvalid"), Lang.Get("Activate"), "Alert", MessageBoxButtons.OK);
					break;
			}
		}

		#region Dispose
			/// <summary>
			/// The two key inputs are disposed explicitly before the base dispose.
			/// </summary>
			protected override void Dispose( bool disposing )
			{
				if (disposing)
				{
					MyK.Dispose();
					MyU.Dispose();
				}
				base.Dispose(disposing);
			}
		#endregion

		#region Static Functions
		/// <summary>
		/// Deactivates a key on the server for this machine. Only the text before the first comma
		/// of the key is sent, with the Windows id and MAC as the PC code. It returns false after
		/// showing a message when offline, on a non-success reply or on any exception, and true on
		/// success.
		/// </summary>
		public static bool D(RenderForm NewParent, string KeyCode)
		{
			KeyCode = KeyCode.Split(',')[0];
			string PCCode = Reg.ReadWindowsId();
			string MyMac = Reg.ReadMacAddress();
			PCCode += "," + MyMac;
			string Adr = "http://" + Domain + "/XML.aspx?Task=Deactivate&Key=" + KeyCode + "&PC=" + Tools.UrlEncode(PCCode);
			bool Online = false;
			bool InternetP = false;
			string Message = null;
			// The product server is probed first; the general internet check only chooses which
			// error text explains the failure.
			Online = Tools.InternetCheckConnection("http://" + Domain + "/XML.aspx?Task=Hello", false, ref Message);
			if (!Online)
				InternetP = Tools.InternetCheckConnection(false, ref Message);
			
			if (!Online)
			{
				if (!InternetP)
					MessageForm.Show(NewParent, Lang.Get("ErrorInternetConnection") + "\r\n" + Message, Lang.Get("Deactivate"), "Alert", MessageBoxButtons.OK);
				else
					MessageForm.Show(NewParent, Lang.Get("ErrorDeactivateOnline") + "\r\n" + Message, Lang.Get("Deactivate"), "Alert", MessageBoxButtons.OK);
				return false;
			}
			try
			{
				XmlDocument OTgt = new XmlDocument();
				OTgt.LoadXml(Tools.DownloadText(Adr));
				// A non-success root carries the server's reason as inner text, which Lang.Parse
				// localizes for the message.
				if(OTgt.DocumentElement == null || Tools.StringToLower(OTgt.DocumentElement.Name) != "success")
				{
					string Result = OTgt.DocumentElement.InnerText;
					switch (Result)
					{
						// A key unknown to the server is treated as already deactivated, so the
						// caller still clears it locally.
						case "~KeyNotFound" : 
							return true;
						default :
							MessageForm.Show(NewParent, Lang.Parse(OTgt.DocumentElement.InnerText) + "\r\n" + Lang.Get("ContactSupport"), Lang.Get("Deactivate"), "Mail", MessageBoxButtons.OK); 
							return false;
					}
				}
				XmlNode RNode = OTgt.DocumentElement.FirstChild;
				int Act = 0, MaxAct = 1;
				while (RNode != null)
				{
					switch(Tools.StringToLower(RNode.Name))
					{
						case "used":
							Act = Tools.ToInt(RNode.InnerText);
							break;
						case "volume":
							MaxAct = Tools.ToInt(RNode.InnerText);
							break;
					}
					
                    RNode = RNode.NextSibling;
				}
				// Volume licenses report used versus allowed activations; a single-seat reply
				// shows nothing.
				if (MaxAct > 1)
					MessageForm.Show(NewParent, Lang.Get("ActivateVolumeCount", Act, MaxAct), Lang.Get("Activate"), "Info", MessageBoxButtons.OK);
			}
			catch (Exception F)
			{
				Tools.WriteLine(F); 
				MessageForm.Show(NewParent, Lang.Get("ErrorDeactivateOnline") + "\r\n" + F.Message + "\r\n" + Lang.Get("ContactSupportError"), Lang.Get("Deactivate"), "Mail", MessageBoxButtons.OK); 
				return false;
			}
			return true;
		}

		private static string Domain { get { return Tools.IsDebugPC ? "www.SyvoVan.example" : "www.SyvoVan.example"; } }
			
		/// <summary>
		/// Activates a key, with an optional upgrade code, online. It gathers a newline-separated
		/// details block about the machine, checks reachability, sends key, upgrade, LCode, major
		/// version, PC code and details, and reads spec, version, used and volume from a success
		/// reply. LVersion and LSpec are changed only when the reply contains them. Every failure
		/// shows a message with trial text appended and returns false.
		/// </summary>
		public static bool A(RenderForm NewParent, string KeyCode, string UpgradeCode, ref int LVersion, ref int LSpec)
		{
			Tools.Track(Tools.PlatformCode + "Activate," + KeyCode + "," + UpgradeCode);
			KeyCode = KeyCode.Split(',')[0];
			if (UpgradeCode != null)
				UpgradeCode = UpgradeCode.Split(',')[0];
			string Details = "Date=" + Tools.DateTimeToString(DateTime.Now.ToUniversalTime()) + "\r\n";
			Details += "Name=" + SoftwareSettings.PCName + "\r\nLocation=" + SoftwareSettings.PCOrganization + "\r\n";
			string PCCode = null;
			string[] EList = Reg.ReadEMailAddress();
			for (int i = 0; i < EList.Length; i++)
			{
				Details += "EMailAddress=" + EList[i] + "\r\n";
			}
			Details += "Country=" + CultureInfo.CurrentCulture.EnglishName + "\r\n";
			Details += "Machine Name=" + Environment.MachineName + "\r\n";
			Details += "OS=" + Environment.OSVersion + "\r\n";
			Details += "OSId=" + Reg.ReadWindowsId() + "\r\n";
			PCCode = Reg.ReadWindowsId();
			string MyMac = Reg.ReadMacAddress();
			Details += "Mac=" + MyMac + "\r\n";
			PCCode += "," + MyMac;
			
            // A failed host lookup is only logged; the details just lack the Host and IP lines.
            try
			{
				string myHost = Dns.GetHostName();       // Get our host name
				IPHostEntry myHostentry = Dns.GetHostEntry(myHost);
				Details += "Host=" + myHost + "\r\n";
				// A computer might have several IP addresses. Just list them all.
				foreach(IPAddress myAdd in myHostentry.AddressList)
				{
					Details += "IP=" + myAdd + "\r\n";
				}
			}
			catch (Exception F) { Tools.WriteLine(F); }

			string Adr = "http://" + Domain + "/XML.aspx?Task=Activate&Key=" + KeyCode + "&Upgrade=" + UpgradeCode + "&PN=" + SoftwareSettings.LCode + "&V=" + Tools.Version.Major + "&PC=" + Tools.UrlEncode(PCCode) + "&Details=" + Tools.UrlEncode(Details);
			bool Online = false;
			bool InternetP = false;
			string Message = null;
			// Same two-step reachability check as D, so an unreachable server is reported before
			// any request is sent.
			Online = Tools.InternetCheckConnection("http://" + Domain + "/XML.aspx?Task=Hello", false, ref Message);
			if (!Online)
				InternetP = Tools.InternetCheckConnection(false, ref Message);
			
			if (!Online)
			{
				if (!InternetP)
					MessageForm.Show(NewParent, Lang.Get("ErrorInternetConnection") + "\r\n" + Message + GetTrialText(), Lang.Get("Activate"), "Error", MessageBoxButtons.OK);
				else
				{
					Tools.Track(Tools.PlatformCode + "ActivateError," + Message);
					MessageForm.Show(NewParent, Lang.Get("ErrorActivateOnline") + "\r\n" + Message + GetTrialText(), Lang.Get("Activate"), "Error", MessageBoxButtons.OK);
				}
				return false;
			}
			try
			{
				XmlDocument OTgt = new XmlDocument();
				string Result = Tools.DownloadText(Adr);
				Tools.WriteLine(Result);
				OTgt.LoadXml(Result);
				if (OTgt.DocumentElement == null || Tools.StringToLower(OTgt.DocumentElement.Name) != "success")
				{
					string Mssg = OTgt.DocumentElement.InnerText;
					Tools.Track(Tools.PlatformCode + "ActivateError," + Mssg);
					MessageForm.Show(NewParent, Lang.Parse(Mssg) + "\r\n\r\n" + Lang.Get("ContactSupport") + GetTrialText(), Lang.Get("Activate"), "Mail", MessageBoxButtons.OK);
					return false;
				}
				XmlNode RNode = OTgt.DocumentElement.FirstChild;
				// Act defaults to 1 here, unlike D, so a reply without a used element reports one
				// activation.
				int Act = 1, MaxAct = 1;
				while (RNode != null)
				{
					switch(Tools.StringToLower(RNode.Name))
					{
						case "spec":
							LSpec = Tools.ToInt(RNode.InnerText);
							break;
						case "version":
							LVersion = Tools.ToInt(RNode.InnerText);
							break;
						case "used":
							Act = Tools.ToInt(RNode.InnerText);
							break;
						case "volume":
							MaxAct = Tools.ToInt(RNode.InnerText);
							break;
					}

					RNode = RNode.NextSibling;
				}
				// Set only after a success reply parsed without error.
				Tools.FileManagerMonitoring = true;
				if (MaxAct > 1)
					MessageForm.Show(NewParent, Lang.Get("ActivateVolumeCount", Act, MaxAct), Lang.Get("Activate"), "Info", MessageBoxButtons.OK);
			}
			catch (Exception F)
			{
				Tools.WriteLine(F);
				Tools.Track(Tools.PlatformCode + "ActivateError," + F.Message);
				MessageForm.Show(NewParent, Lang.Get("ErrorActivateOnline") + "\r\n" + F.Message + "\r\n" + Lang.Get("ContactSupportError") + GetTrialText(), Lang.Get("Activate"), "Mail", MessageBoxButtons.OK);
				return false;
			}
			return true;
		}
		#endregion

		/// <summary>
		/// Positions every control relative to the dialog's menu area B; hidden controls are placed
		/// too, so any page can be shown without another layout pass.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			Rectangle B = Art.MeasureDialogMenu(InnerBounds);
			//Add Language
			MyLanguages.Bounds = new Rectangle(B.Left, B.Top + 20, 125, MyLanguages.Height);
			int Pad=12;
			// Both key boxes share one rectangle; only one of them is visible at a time.
			MyK.Bounds = new Rectangle(B.Left, B.Top + 20, B.Width, 40);
			MyU.Bounds = MyK.Bounds; 
			WebLink.Bounds = new Rectangle(B.Left + 150, B.Bottom - 50, B.Width - 150, 20);
			EMailLink.Bounds = new Rectangle(B.Left + 150, B.Bottom - 30, B.Width - 150, 20);
			MyPrevious.Bounds = new Rectangle(InnerBounds.Right - Pad - Art.DialogButtonWidth * 2 - 10, InnerBounds.Bottom - 10 - Art.DialogButtonHeight, Art.DialogButtonWidth, Art.DialogButtonHeight);
			MyNext.Bounds = new Rectangle(InnerBounds.Right - Pad - Art.DialogButtonWidth, InnerBounds.Bottom - 10 - Art.DialogButtonHeight, Art.DialogButtonWidth, Art.DialogButtonHeight);
			int Tp = B.Top;
			
			Tp += 56;

			MyIDark.Bounds = new Rectangle(B.Left, Tp, 30, 30);
			Tp += 36;
			MyILight.Bounds = new Rectangle(B.Left, Tp, 30, 30);

			Tp = B.Top + 56;

			// The layout radios shrink 30, 26 and 22 px while their left insets grow 0, 2 and 4,
			// so all three centre on the same x: 0+15, 2+13 and 4+11.
			MyLBeginner.Bounds = new Rectangle(B.Left + B.Width / 2, Tp, 30, 30);
			Tp += 36;
			MyLIntermediate.Bounds = new Rectangle(B.Left + B.Width / 2 + 2, Tp, 26, 26);
			Tp += 32;
			MyLPro.Bounds = new Rectangle(B.Left + B.Width / 2 + 4, Tp, 22, 22);

			Tp = B.Top;

			// Left column stacks downward; with B.Top 100 it gives FreeT 100, ANow 136, BuyNow
			// 218, InternetSettings 254 in License mode, AOffline 290 when offline and visible,
			// then D at 326, or 290 when the offline button is hidden.
			MyFreeT.Bounds = new Rectangle(B.Left, Tp, 30, 30);
			Tp += 36;
			MyANow.Bounds = new Rectangle(B.Left, Tp, 30, 30);

			Tp +=82;

			MyBuyNow.Bounds = new Rectangle(B.Left, Tp, 100, 30);
			Tp += 36;
			if (!MyAbout)
			{
				MyInternetSettings.Bounds = new Rectangle(B.Left, Tp, 100, 30);
				Tp += 36;
			}
			// The offline button only takes a slot when shown, so D moves up when it is absent.
			if (!IsOnline && MyAOffline.Visible)
			{
				MyAOffline.Bounds = new Rectangle(B.Left, Tp, 100, 30);
				Tp += 36;
			}
			MyD.Bounds = new Rectangle(B.Left, Tp, 100, 30);

			MyGenText.Bounds = new Rectangle(B.Left, B.Top + 65, B.Width-100, MyGenText.Height);
			// The copy button fills what the text box leaves: B.Width - (B.Width - 100) - 10 = 90
			// px.
			MyCopy.Bounds = new Rectangle(MyGenText.Right + 10, MyGenText.Top, B.Width - MyGenText.Width - 10, 30);

			MyActiveText.Bounds = new Rectangle(B.Left, B.Top + 143, B.Width-100, MyActiveText.Height);
			MyPaste.Bounds = new Rectangle(MyActiveText.Right + 10, MyActiveText.Top, B.Width - MyActiveText.Width - 10, 30);
			
			base.OnResize(e);
		}	

		/// <summary>
		/// Draws the dialog background and then the text for the current page; controls are placed
		/// in OnResize, and the labels here are positioned from their bounds.
		/// </summary>
		protected override void OnRender(RenderEvent e)
		{
			base.OnRender(e);
			Rectangle MyB = Art.DrawDialogBack(e, InnerBounds);
			switch (MyPage)
			{
				case LPage.Interface :
					// Trial lengths over 30 days are shown in whole months, for example TDur 90
					// shows 3.
					if (SoftwareSettings.TDur > 30)
						Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("FreeTrialMonthHelp", SoftwareSettings.TDur/30), Art.TextHeight, RenderBrush.White, new Rectangle(MyB.Left, MyB.Top, MyB.Width, 20));
					else
						Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("FreeTrialHelp", SoftwareSettings.TDur), Art.TextHeight, RenderBrush.White, new Rectangle(MyB.Left, MyB.Top, MyB.Width, 20));

					Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("Interface"), Art.TextHeight, RenderBrush.White, new Rectangle(MyIDark.Right + 10, MyB.Top + 25, MyB.Width / 2 - MyIDark.Width - 10, 30));
					Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("Layout"), Art.TextHeight, RenderBrush.White, new Rectangle(MyLBeginner.Right + 10, MyB.Top + 25, MyB.Width / 2 - MyLBeginner.Width - 10, 30));

					Art.FillRoundRectangle(e.Graphics, RenderBrush.DarkerGray, new Rectangle(MyIDark.Right + 10, MyIDark.Top + 2, MyB.Width / 2 - 30 - MyIDark.Width, MyIDark.Height - 4), .1f);
					Art.FillRoundRectangle(e.Graphics, RenderBrush.LightGray, new Rectangle(MyILight.Right + 10, MyILight.Top + 2, MyB.Width / 2 - 30 - MyILight.Width, MyILight.Height - 4), .1f);

					Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("DarkInterface"), Art.TextHeight, RenderBrush.White, new Rectangle(MyIDark.Right + 20, MyIDark.Top, MyB.Width / 2 - 50 - MyILight.Width, 30));
					Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("LightInterface"), Art.TextHeight, RenderBrush.Black, new Rectangle(MyILight.Right + 20, MyILight.Top, MyB.Width / 2 - 50 - MyILight.Width, 30));

					Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("LayoutBeginner"), 18, RenderBrush.White, new Rectangle(MyLBeginner.Right + 10, MyLBeginner.Top, MyB.Width - MyLBeginner.Width - 10, MyLBeginner.Height));
					Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("LayoutIntermediate"), 15, RenderBrush.White, new Rectangle(MyLIntermediate.Right + 12, MyLIntermediate.Top, MyB.Width - MyLIntermediate.Width - 10, MyLIntermediate.Height));
					Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("LayoutProfessional"), 12, RenderBrush.White, new Rectangle(MyLPro.Right + 14, MyLPro.Top, MyB.Width - MyLPro.Width - 10, MyLPro.Height));
					break;

				case LPage.TChoice:
					if (!MyAbout && !SoftwareSettings.HA)
					{
						// When the free trial is unavailable its help text is drawn in the shadow
						// colour.
						if (MyFreeT.Enabled)
						{
							if (SoftwareSettings.TDur > 30)
								Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("FreeTrialMonthHelp", SoftwareSettings.TDur/30), Art.TextHeight, RenderBrush.White, new Rectangle(MyFreeT.Right + 10, MyFreeT.Top, MyB.Width - MyFreeT.Width - 10, 30));
							else
								Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("FreeTrialHelp", SoftwareSettings.TDur), Art.TextHeight, RenderBrush.White, new Rectangle(MyFreeT.Right + 10, MyFreeT.Top, MyB.Width - MyFreeT.Width - 10, 30));
						}
						else
						{
							if (SoftwareSettings.TDur > 30)
								Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("FreeTrialMonthHelp", SoftwareSettings.TDur/30), Art.TextHeight, ArtColors.ShadowBrush, new Rectangle(MyFreeT.Right + 10, MyFreeT.Top, MyB.Width - MyFreeT.Width - 10, 30));
							else
								Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("FreeTrialHelp", SoftwareSettings.TDur), Art.TextHeight, ArtColors.ShadowBrush, new Rectangle(MyFreeT.Right + 10, MyFreeT.Top, MyB.Width - MyFreeT.Width - 10, 30));
						}
					}
					DrawBuyNowPayPal(e.Graphics, new Rectangle(MyBuyNow.Right + 10, MyBuyNow.Top, MyB.Width - MyBuyNow.Width - 10, 30));
					Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("ActivateHelp"), Art.TextHeight, RenderBrush.White, new Rectangle(MyANow.Right + 10, MyANow.Top, MyB.Width - MyANow.Width - 10, 30));
					break;
				case LPage.Warning : 
					Version MyVersion = Tools.Version;
					
					Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("Version") + " " + MyVersion.Major + "." + MyVersion.Minor + "." + MyVersion.Build, Art.TextHeight, RenderBrush.White, new Rectangle(MyB.Left, MyB.Top, MyB.Width, (int) Art.TextHeight + 2));
					// The license text receives the current year as a format argument.
					Art.DrawTextLeft(e.Graphics, Lang.Get("LicenseWarning", DateTime.Now.Year), Art.TextHeight, RenderBrush.White, new Rectangle(MyB.Left, MyB.Top + 55, MyB.Width, MyB.Height - 105));
					Art.DrawImageInCentreLeft(e.Graphics, ImageManager.Get("DrarevexText"), new Rectangle(MyB.Left, MyB.Bottom - 50, MyB.Width, 50));
					break;
				case LPage.UpLK : 
					Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("UpgradeHelp"), Art.TextHeight, RenderBrush.White, new Rectangle(MyB.Left, MyB.Top, MyB.Width, 20));
					if (MyAOffline.Visible)
					{
						if (MyAOffline.Enabled)
							Art.DrawTextInCenterLeft(e.Graphics, Lang.Get("ActivateOfflineHelp"), Art.TextHeight, RenderBrush.White, new Rectangle(MyAOffline.Right + 10, MyAOffline.Top, MyB.Width - 10 - MyAOffline.Width, 30));
						else
							Art.DrawTextInCenterLeft(e.Graphics, Lang.Get("ActivateOfflineHelp"), Art.TextHeight, ArtColors.ShadowBrush, new Rectangle(MyAOffline.Right + 10, MyAOffline.Top, MyB.Width - 10 - MyAOffline.Width, 30));
					}
					if (!MyAbout)
						Art.DrawTextInCenterLeft(e.Graphics, Lang.Get("InternetSettingsHelp"), Art.TextHeight, RenderBrush.White, new Rectangle(MyInternetSettings.Right + 10, MyInternetSettings.Top, MyB.Width - 10 - MyInternetSettings.Width, 30));
					break;
				case LPage.LK : 
					if (!SoftwareSettings.HA)
						Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("LicenseHelp"), Art.TextHeight, RenderBrush.White, new Rectangle(MyB.Left, MyB.Top, MyB.Width, 20));
					else
					{
						Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("LicenseActivated"), Art.TextHeight, RenderBrush.White, new Rectangle(MyB.Left + 24, MyB.Top, MyB.Width - 24, 20));
						e.Graphics.FillEllipse(ArtColors.HighlightBrush, MyB.Left - 1, MyB.Top - 1, 22, 22);
						Art.DrawCheck(e.Graphics, true, new Rectangle(MyB.Left + 2, MyB.Top + 2, 16, 16), true);
					}
					if (!MyAbout)
						Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("InternetSettingsHelp"), Art.TextHeight, RenderBrush.White, new Rectangle(MyInternetSettings.Right + 10, MyInternetSettings.Top, MyB.Width - MyInternetSettings.Width - 10, 30));
					if (MyBuyNow.Visible)
						DrawBuyNowPayPal(e.Graphics, new Rectangle(MyBuyNow.Right + 10, MyBuyNow.Top, MyB.Width - MyBuyNow.Width - 10, 30));
					if (MyD.Visible)
						Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("DeactivateHelp"), Art.TextHeight, RenderBrush.White, new Rectangle(MyD.Right + 10, MyD.Top, MyB.Width - MyInternetSettings.Width - 10, 30));
					if (MyAOffline.Visible)
					{
						if (MyAOffline.Enabled)
							Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("ActivateOfflineHelp"), Art.TextHeight, RenderBrush.White, new Rectangle(MyAOffline.Right + 10, MyAOffline.Top, MyB.Width - MyInternetSettings.Width - 10, 30));
						else
							Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("ActivateOfflineHelp"), Art.TextHeight, ArtColors.ShadowBrush, new Rectangle(MyAOffline.Right + 10, MyAOffline.Top, MyB.Width - MyInternetSettings.Width - 10, 30));
					}
					break;
				case LPage.T : 
					if (SoftwareSettings.TDur > 30)
						Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("FreeTrialMonthHelp", SoftwareSettings.TDur/30), Art.TextHeight, RenderBrush.White, new Rectangle(MyB.Left, MyB.Top, MyB.Width, 20));
					else
						Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("FreeTrialHelp", SoftwareSettings.TDur), Art.TextHeight, RenderBrush.White, new Rectangle(MyB.Left, MyB.Top, MyB.Width, 20));
					if (string.IsNullOrEmpty(TError))
					{
						// The displayed count is T + 1: T 14 shows 15 days left, T 59 shows 2
						// months, T 0 shows the last day and T -1 with no error shows the trial as
						// ended.
						int MyT = T + 1;
						if (MyT > 1 && MyT <= 30)
							Art.DrawTextLeft(e.Graphics, Lang.Get("TrialDaysLeft", MyT), Art.TextHeight, RenderBrush.White, new Rectangle(MyB.Left, MyB.Top + 20, MyB.Width, MyB.Height - 20));
						else if (MyT > 30)
							Art.DrawTextLeft(e.Graphics, Lang.Get("TrialMonthsLeft", MyT/30), Art.TextHeight, RenderBrush.White, new Rectangle(MyB.Left, MyB.Top + 20, MyB.Width, MyB.Height - 20));
						else if (MyT == 2)
							Art.DrawTextLeft(e.Graphics, Lang.Get("TrialDayLeft", MyT), Art.TextHeight, RenderBrush.White, new Rectangle(MyB.Left, MyB.Top + 20, MyB.Width, MyB.Height - 20));
						else if (MyT == 1)
							Art.DrawTextLeft(e.Graphics, Lang.Get("TrialLastDay", MyT), Art.TextHeight, RenderBrush.White, new Rectangle(MyB.Left, MyB.Top + 20, MyB.Width, MyB.Height - 20));
						else if (MyT == 0)
							Art.DrawTextLeft(e.Graphics, Lang.Get("TrialEnded"), Art.TextHeight, RenderBrush.White, new Rectangle(MyB.Left, MyB.Top + 20, MyB.Width, MyB.Height - 20));
					}
					else
						Art.DrawTextLeft(e.Graphics, Lang.Get("TrialInvalid"), Art.TextHeight, RenderBrush.White, new Rectangle(MyB.Left, MyB.Top + 20, MyB.Width, MyB.Height - 20));
					DrawBuyNowPayPal(e.Graphics, new Rectangle(MyBuyNow.Right + 10, MyBuyNow.Top, MyB.Width - MyInternetSettings.Width - 10, 30));
					break;
				case LPage.AOffline : 
					Art.DrawBoldTextInCenterLeft(e.Graphics, Lang.Get("ActivateOfflineHelp"), Art.TextHeight, RenderBrush.White, new Rectangle(MyB.Left, MyB.Top, MyB.Width, 20));
					Art.DrawTextLeft(e.Graphics, Lang.Get("ActivateOfflineInst1"), Art.TextHeight, RenderBrush.White, new Rectangle(MyB.Left, MyB.Top + 20, MyB.Width, 34));
					Art.DrawBoldTextInCenterLeft(e.Graphics, "http://www.SyvoVan.example/License", Art.TextHeight, IconColors.LightBlueBrush, new Rectangle(MyB.Left, MyB.Top + 39, MyB.Width, 20));
					
					Art.DrawTextLeft(e.Graphics, Lang.Get("ActivateOfflineInst2"), Art.TextHeight, RenderBrush.White, new Rectangle(MyB.Left, MyGenText.Bottom + 5, MyB.Width, 42));
					break;
			}
		}

		/// <summary>
		/// Splits the box into a text area and a 120 px image panel flush right, with a 10 px gap;
		/// a 400 px box gives 270 px of text.
		/// </summary>
		private void DrawBuyNowPayPal(RenderGraphics Canvas, Rectangle Box)
		{
			Rectangle TBox = new Rectangle(Box.Left, Box.Top, Box.Width - 130, Box.Height);
			Rectangle PBox = new Rectangle(Box.Right - 120, Box.Top, 120, Box.Height);
			
			Art.DrawBoldTextInCenterLeft(Canvas, Lang.Get("BuyNowHelp"), Art.TextHeight, RenderBrush.White, TBox);
			Art.FillRoundRectangle(Canvas, RenderBrush.White, PBox);
			Art.DrawImageInCentre(Canvas, ImageManager.Get("PayPal"), PBox, 3);
		}

		/// <summary>
		/// Static, so A can append it to its error messages from any caller: T 0 or 2 to 30 gives
		/// the days-left text and T 1 the single-day text. Anything else returns null, which string
		/// concatenation treats as empty.
		/// </summary>
		private static string GetTrialText()
		{
			if ((T == 0) || (T > 1 && T <= 30))
				return "\r\n\r\n" + Lang.Get("TrialDaysLeft", T);
			else if (T == 1)
				return "\r\n\r\n" + Lang.Get("TrialDayLeft", T);
			return null;
		}

		#region Static Variables
			/// <summary>
			/// Trial value shared by every instance and by the static helpers; -1 means unknown or
			/// unreadable, and the constructor refreshes it each time a form is built.
			/// </summary>
			private static int T = -1;
			/// <summary>
			/// The one live dialog handed out by Create; null when none exists or after disposal.
			/// </summary>
			private static CustomerFeedback MyForm = null;
		#endregion
	}

}
