using System;
using System.IO;
using System.Threading;
using Xunit;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.Forms;
using ZalneMex.Render;

namespace DalraNia.Tests
{
    /// <summary>
    /// The library's dialogs as the program uses them: the message box answers with the button
    /// the user clicks, the error dialog shows an exception and then offers the last save, and the
    /// update check compares the PAD file's version with the running one.
    /// </summary>
    public class FormsTests
    {
        /// <summary>
        /// Runs a job on an STA thread, as the program's dialogs run; once a dialog of type T
        /// is laid out, Before runs on it and the button with the given id is clicked.
        /// </summary>
        static void RunAndClick<T>(string Id, ThreadStart Job, Action<T> Before = null) where T : RenderForm
        {
            Exception Error = null;
            Thread Runner = new Thread(() =>
            {
                System.Windows.Forms.Timer Clicker = new System.Windows.Forms.Timer();
                Clicker.Interval = 100;
                Clicker.Tick += (s, e) =>
                {
                    foreach (System.Windows.Forms.Form F in System.Windows.Forms.Application.OpenForms)
                    {
                        PushButton Button = F is T && F.Visible ? Find(((T)F).Controls, Id) : null;
                        if (Button != null && Button.Width > 0)
                        {
                            Clicker.Stop();
                            if (Before != null)
                            {
                                Before((T)F);
                            }
                            Button.OnMouseDown(new RenderMouseEvent(1, 1, MouseButtons.Left, 0));
                            Button.OnMouseUp(new RenderMouseEvent(1, 1, MouseButtons.Left, 0));
                            return;
                        }
                    }
                };
                Clicker.Start();
                try
                {
                    Job();
                }
                catch (Exception E)
                {
                    Error = E;
                }
                Clicker.Dispose();
            });
            Runner.SetApartmentState(ApartmentState.STA);
            Runner.Start();
            Assert.True(Runner.Join(30000), "the dialog did not close");
            Assert.Null(Error);
        }

        static PushButton Find(ControlList List, string Id)
        {
            for (int I = 0; I < List.Count; I++)
            {
                if (List[I] is PushButton && ((PushButton)List[I]).Id == Id)
                {
                    return (PushButton)List[I];
                }
                PushButton Inner = Find(List[I].Controls, Id);
                if (Inner != null)
                {
                    return Inner;
                }
            }
            return null;
        }

        [Fact]
        public void MessageFormReturnsTheClickedButton()
        {
            DialogResult Result = DialogResult.None;
            RunAndClick<MessageForm>("AutoNo", () => Result = MessageForm.Show("Delete the item?", "Delete", "Delete", MessageBoxButtons.YesNoCancel));
            Assert.Equal(DialogResult.No, Result);
        }

        [Fact]
        public void PromptHandsBackTheEditedTextOnlyAfterOK()
        {
            DialogResult Result = DialogResult.None;
            MessageForm.PromptValue = "Anna";
            RunAndClick<MessageForm>("AutoOK", () => Result = MessageForm.Show("Name?", "Prompt", "Info", MessageBoxButtons.OKCancel), Form => Type(Form, "Bob"));
            Assert.Equal(DialogResult.OK, Result);
            Assert.Equal("Bob", MessageForm.PromptValue);

            MessageForm.PromptValue = "Anna";
            RunAndClick<MessageForm>("AutoCancel", () => Result = MessageForm.Show("Name?", "Prompt", "Info", MessageBoxButtons.OKCancel), Form => Type(Form, "Bob"));
            Assert.Equal(DialogResult.Cancel, Result);
            Assert.Equal("Anna", MessageForm.PromptValue);
        }

        static void Type(MessageForm Form, string Text)
        {
            for (int I = 0; I < Form.Controls.Count; I++)
            {
                if (Form.Controls[I] is TextBoxPlus)
                {
                    Form.Controls[I].Text = Text;
                }
            }
        }

        [Fact]
        public void ErrorFormShowsTheErrorThenGivesTheLastChanceToSave()
        {
            bool Fatal = false;
            int Saves = 0;
            VEmpty Save = () => Saves++;
            ErrorForm.OnError += Save;
            try
            {
                RunAndClick<ErrorForm>("AutoOK", () => Fatal = ErrorForm.ShowError(new InvalidOperationException("Broken")));
                ErrorForm.LastChance(false);
            }
            finally
            {
                ErrorForm.OnError -= Save;
            }
            Assert.True(Fatal);
            Assert.Equal(1, Saves);
        }

        [Fact]
        public void UpdateReportsANewerPadVersionAndNoneForAnOlderOne()
        {
            string Pad = Path.Combine(Path.GetTempPath(), "FormsTestsPAD.xml");
            string Old = SoftwareSettings.UpdateUrl;
            Version Running = Tools.Version;
            try
            {
                SoftwareSettings.UpdateUrl = new Uri(Pad).AbsoluteUri;
                File.WriteAllText(Pad, "<XML_DIZ_INFO><Program_Info><Program_Version>" + (Running.Major + 1) + ".2.3</Program_Version></Program_Info></XML_DIZ_INFO>");
                Assert.Equal((Running.Major + 1) + ".2.3", Update.Check());

                File.WriteAllText(Pad, "<XML_DIZ_INFO><Program_Info><Program_Version>" + Running.Major + "." + Running.Minor + "</Program_Version></Program_Info></XML_DIZ_INFO>");
                Assert.Null(Update.Check());
            }
            finally
            {
                SoftwareSettings.UpdateUrl = Old;
                File.Delete(Pad);
            }
        }
    }
}
