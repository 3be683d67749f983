using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using ZalneMex.CustomValues;
using DalraNia.Animation;
using DalraNia.Scripting.Objects;
using DalraNia.Scripting.CustomObjects;

namespace DalraNia.Exporters
{
    /// <summary>
    /// The HTMLExporter helpers that carry the movie's own scripts, HTML, sprite states and easing
    /// curves into the page. Every emitted line has the form B+="...";, like the rest of the
    /// exporter.
    /// </summary>
    internal partial class HTMLExporter
    {
        /// <summary>
        /// Appends user script or CSS line by line. The line breaks are kept even when ER is null,
        /// so a // comment never swallows the code after it. "&lt;/" is written so that neither the
        /// page nor the inner document sees an end tag inside the script.
        /// </summary>
        private static void AddScriptToB(StringBuilder B, string Script, string E, string ER)
        {
            if (string.IsNullOrEmpty(Script))
                return;
            foreach (string Line in Script.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'))
            {
                B.Append("B+=\"" + EscapeToB(Line).Replace("</", "<\\\\\\/") + (ER == null ? "\\n" : ER) + "\";" + E);
            }
        }

        /// <summary>
        /// Appends raw HTML, so its own end tags reach the inner document unchanged.
        /// </summary>
        private static void AddHTMLToB(StringBuilder B, string Html, string E, string ER)
        {
            if (string.IsNullOrEmpty(Html))
                return;
            foreach (string Line in Html.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'))
            {
                B.Append("B+=\"" + EscapeToB(Line).Replace("</", "<\\/") + (ER == null ? "\\n" : ER) + "\";" + E);
            }
        }

        private static string EscapeToB(string Text)
        {
            return Text.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        /// <summary>
        /// The names AddScripts switches on: the movie functions that scripts may call, lower case.
        /// </summary>
        private static Dictionary<string, bool> RuntimeFunctions;

        private static Regex ScriptCall = new Regex("(?<![\\w.$])([A-Za-z_]\\w*)\\s*\\(\\s*(?:[\"']([^\"']*)[\"'])?");

        /// <summary>
        /// Records each movie function that the script calls, and each sound that a Sound...
        /// call names, with its web address for a linked sound or null for an embedded one.
        /// </summary>
        private static void AddScript(Movie MyMovie, Script S, Dictionary<string, bool> ScriptsUsed, Dictionary<string, string> SoundsUsed)
        {
            if (string.IsNullOrEmpty(S))
                return;
            if (RuntimeFunctions == null)
            {
                RuntimeFunctions = new Dictionary<string, bool>();
                foreach (MethodInfo MI in typeof(ScriptMovie).GetMethods())
                {
                    if (MI.GetCustomAttributes(typeof(Declared), true).Length > 0)
                        RuntimeFunctions[MI.Name.ToLower()] = true;
                }
            }
            foreach (Match M in ScriptCall.Matches(S))
            {
                string Name = M.Groups[1].Value.ToLower();
                if (!RuntimeFunctions.ContainsKey(Name))
                    continue;
                ScriptsUsed[Name] = true;
                string Sound = M.Groups[2].Value;
                if (Name.StartsWith("sound") && !SoundsUsed.ContainsKey(Sound) && MyMovie.Library.Contains(Sound) && MyMovie.Library[Sound] is SoundItem)
                {
                    SoundItem Item = (SoundItem)MyMovie.Library[Sound];
                    SoundsUsed.Add(Sound, Item.IsLink ? Item.MP3Url : null);
                }
            }
        }

        /// <summary>
        /// Declares the state object of each sprite that scripts move instead of keyframes, named
        /// by its ScriptId and seeded from its state frame as ItemState is.
        /// </summary>
        private static string AddStates(Movie MyMovie)
        {
            StringBuilder B = new StringBuilder();
            for (int SC = 0; SC < MyMovie.SceneCount; SC++)
            {
                Scene MyScene = MyMovie[SC];
                for (int L = 0; L < MyScene.LayerCount; L++)
                {
                    for (int I = 0; I < MyScene[L].Count; I++)
                    {
                        Sprite MySprite = MyScene[L][I];
                        if (MySprite.UseTimeline || MySprite.StateFrame == null || string.IsNullOrEmpty(MySprite.ScriptId))
                            continue;
                        Frame F = MySprite.StateFrame;
                        B.Append("B+=\"var " + MySprite.ScriptId + "=" + GetFunctionName("GetState") + "(" + ToDoubleString(F.X) + "," + ToDoubleString(F.Y) + "," +
                            ToDoubleString(F.ZoomX * 100) + "," + ToDoubleString(F.ZoomY * 100) + "," + ToDoubleString(F.Angle) + "," + ToDoubleString(F.Opacity) + "," +
                            (F.Visible ? "true" : "false") + "," + ToDoubleString(MySprite.AllowSkew ? F.SkewX : 0) + "," + ToDoubleString(MySprite.AllowSkew ? F.SkewY : 0) + ");" + ER + "\";" + E);
                    }
                }
            }
            return B.ToString();
        }

        /// <summary>
        /// Emits one function per easing type that a frame or image viewer uses, named as the
        /// callers ask for it: GetFunctionName(type name). The curves are those of EasingFunctions;
        /// the types without a curve return Pos.
        /// </summary>
        private static string AddEasingScripts(Movie MyMovie, string E, string ER)
        {
            Dictionary<EasingTypes, bool> Used = new Dictionary<EasingTypes, bool>();
            AddEasingTypes(MyMovie, Used, new Dictionary<ISceneHolder, bool>());
            // The in and in-out bounces are built on the out bounce.
            if (Used.ContainsKey(EasingTypes.EaseInOutBounce))
                Used[EasingTypes.EaseInBounce] = true;
            if (Used.ContainsKey(EasingTypes.EaseInBounce))
                Used[EasingTypes.EaseOutBounce] = true;

            StringBuilder B = new StringBuilder();
            foreach (EasingTypes Type in Used.Keys)
            {
                B.Append("B+=\"function " + GetFunctionName(Type.ToString()) + "(Pos){" + GetEasingScript(Type) + "}" + ER + "\";" + E);
            }
            return B.ToString();
        }

        private static void AddEasingTypes(ISceneHolder Holder, Dictionary<EasingTypes, bool> Used, Dictionary<ISceneHolder, bool> Done)
        {
            if (Holder == null || Done.ContainsKey(Holder))
                return;
            Done.Add(Holder, true);
            for (int SC = 0; SC < Holder.SceneCount; SC++)
            {
                Scene MyScene = Holder[SC];
                for (int L = 0; L < MyScene.LayerCount; L++)
                {
                    for (int I = 0; I < MyScene[L].Count; I++)
                    {
                        Sprite MySprite = MyScene[L][I];
                        for (int F = 0; F < MySprite.Count; F++)
                            Used[MySprite[F].EasingType] = true;
                    }
                }
            }
            foreach (ILibraryItem Item in Holder.Library.Items.Values)
            {
                if (Item is ImageViewer)
                    Used[((ImageViewer)Item).EasingType] = true;
                else if (Item is Timeline)
                    AddEasingTypes(((Timeline)Item).TimelineData, Used, Done);
            }
        }

        private static string GetEasingScript(EasingTypes Type)
        {
            switch (Type)
            {
                case EasingTypes.EaseInQuad: return "return Pos*Pos;";
                case EasingTypes.EaseOutQuad: return "return -Pos*(Pos-2);";
                case EasingTypes.EaseInOutQuad: return "if((Pos/=0.5)<1){return 0.5*Pos*Pos;}return -0.5*((--Pos)*(Pos-2)-1);";
                case EasingTypes.EaseInCubic: return "return Pos*Pos*Pos;";
                case EasingTypes.EaseOutCubic: return "return (Pos=Pos-1)*Pos*Pos+1;";
                case EasingTypes.EaseInOutCubic: return "if((Pos/=0.5)<1){return 0.5*Pos*Pos*Pos;}return 0.5*((Pos=Pos-2)*Pos*Pos+2);";
                case EasingTypes.EaseInQuart: return "return Pos*Pos*Pos*Pos;";
                case EasingTypes.EaseOutQuart: return "return -((Pos=Pos-1)*Pos*Pos*Pos-1);";
                case EasingTypes.EaseInOutQuart: return "if((Pos/=0.5)<1){return 0.5*Pos*Pos*Pos*Pos;}return -0.5*((Pos=Pos-2)*Pos*Pos*Pos-2);";
                case EasingTypes.EaseInQuint: return "return Pos*Pos*Pos*Pos*Pos;";
                case EasingTypes.EaseOutQuint: return "return (Pos=Pos-1)*Pos*Pos*Pos*Pos+1;";
                case EasingTypes.EaseInOutQuint: return "if((Pos/=0.5)<1){return 0.5*Pos*Pos*Pos*Pos*Pos;}return 0.5*((Pos=Pos-2)*Pos*Pos*Pos*Pos+2);";
                case EasingTypes.EaseInSine: return "return -Math.cos(Pos*(Math.PI/2))+1;";
                case EasingTypes.EaseOutSine: return "return Math.sin(Pos*(Math.PI/2));";
                case EasingTypes.EaseInOutSine: return "return -0.5*(Math.cos(Math.PI*Pos)-1);";
                case EasingTypes.EaseInExpo: return "return (Pos==0)?0:Math.pow(2,10*(Pos-1));";
                case EasingTypes.EaseOutExpo: return "return (Pos==1)?1:-Math.pow(2,-10*Pos)+1;";
                case EasingTypes.EaseInOutExpo: return "if(Pos==0){return 0;}if(Pos==1){return 1;}if((Pos/=0.5)<1){return 0.5*Math.pow(2,10*(Pos-1));}return 0.5*(-Math.pow(2,-10*--Pos)+2);";
                case EasingTypes.EaseInCirc: return "return -(Math.sqrt(1-Pos*Pos)-1);";
                case EasingTypes.EaseOutCirc: return "return Math.sqrt(1-(Pos=Pos-1)*Pos);";
                case EasingTypes.EaseInOutCirc: return "if((Pos/=0.5)<1){return -0.5*(Math.sqrt(1-Pos*Pos)-1);}return 0.5*(Math.sqrt(1-(Pos-=2)*Pos)+1);";
                // The elastic phase shift p/(2*PI)*asin(1) is a quarter period, p/4.
                case EasingTypes.EaseInElastic: return "if(Pos==0){return 0;}if(Pos==1){return 1;}var p=0.3,s=p/4;return -(Math.pow(2,10*(Pos-=1))*Math.sin((Pos-s)*(2*Math.PI)/p));";
                case EasingTypes.EaseOutElastic: return "if(Pos==0){return 0;}if(Pos==1){return 1;}var p=0.3,s=p/4;return Math.pow(2,-10*Pos)*Math.sin((Pos-s)*(2*Math.PI)/p)+1;";
                case EasingTypes.EaseInOutElastic: return "if(Pos==0){return 0;}if((Pos/=0.5)==2){return 1;}var p=0.45,s=p/4;if(Pos<1){return -0.5*(Math.pow(2,10*(Pos-=1))*Math.sin((Pos-s)*(2*Math.PI)/p));}return Math.pow(2,-10*(Pos-=1))*Math.sin((Pos-s)*(2*Math.PI)/p)*0.5+1;";
                case EasingTypes.EaseInBack: return "var s=1.70158;return Pos*Pos*((s+1)*Pos-s);";
                case EasingTypes.EaseOutBack: return "var s=1.70158;return (Pos=Pos-1)*Pos*((s+1)*Pos+s)+1;";
                case EasingTypes.EaseInOutBack: return "var s=1.70158*1.525;if((Pos/=0.5)<1){return 0.5*(Pos*Pos*((s+1)*Pos-s));}return 0.5*((Pos=Pos-2)*Pos*((s+1)*Pos+s)+2);";
                case EasingTypes.EaseInBounce: return "return 1-" + GetFunctionName("EaseOutBounce") + "(1-Pos);";
                case EasingTypes.EaseOutBounce: return "if(Pos<(1/2.75)){return 7.5625*Pos*Pos;}if(Pos<(2/2.75)){return 7.5625*(Pos-=(1.5/2.75))*Pos+0.75;}if(Pos<(2.5/2.75)){return 7.5625*(Pos-=(2.25/2.75))*Pos+0.9375;}return 7.5625*(Pos-=(2.625/2.75))*Pos+0.984375;";
                case EasingTypes.EaseInOutBounce: return "if(Pos<0.5){return " + GetFunctionName("EaseInBounce") + "(Pos*2)*0.5;}return " + GetFunctionName("EaseOutBounce") + "(Pos*2-1)*0.5+0.5;";
                default: return "return Pos;";
            }
        }
    }
}
