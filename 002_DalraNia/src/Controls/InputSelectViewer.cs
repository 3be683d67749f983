/*
 * Holds an InputSelect model and a script id for a rendered control. It declares focus, blur and
 * key events but never raises them in this code. Content always reads null and ignores anything
 * written to it.
 */
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.Render;
using ZalneMex.Menus;
using DalraNia.Animation;

namespace DalraNia.Controls {
    internal class InputSelectViewer : RenderControl {
        public event VObject OnFocus;
        public event VObject OnBlur;
        public event VObjectInt OnKeyPressed;

        private string MyScriptId;

        private InputSelect MyInputSelect;
        public InputSelectViewer(InputSelect NewInputSelect) {
            MyInputSelect = NewInputSelect;
        }

        public string Content {
            get {
                return null;
            }
            set {
            }
        }

        public InputSelect InputSelect {
            get { return MyInputSelect; }
        }

        public string ScriptId {
            get { return MyScriptId; }
            set { MyScriptId = value; }
        }
    }
}
