/*
 * A Scene holds an ordered list of layers, a list of guides and a set of frame scripts. It can be
 * built empty, loaded from an XML node, or deep-copied, and it writes the same structure back out
 * with ToXml. A cached last time is kept as the largest LastTime of its layers and scripts, and it
 * is recomputed whenever a layer or script reports a relevant GlobalChange. Layer index 0 is the
 * top of the stack: rendering walks the list from the end so index 0 is drawn last, and mouse hit
 * tests start at 0. QuickRender draws a scaled thumbnail for RenderPreview using the parent's
 * size, scale mode, background colour and background image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using DalraNia.AudioVideo;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace DalraNia.Animation
{
    class Scene: IUndoItemList, IEditableObject, INestChoose
    {
        /// <summary>
        /// Index 0 is the topmost layer. AddLayer() inserts new layers there, and QuickRender
        /// paints from the last index down to 0, so index 0 is painted last.
        /// </summary>
        private List<Layer> MyLayers = new List<Layer>();
        /// <summary>
        /// Cached maximum of every layer's LastTime and the scripts' LastTime. The GlobalChange
        /// handler, the XML constructor and AddLayer(Layer) keep it current.
        /// </summary>
        private int MyLastTime;
        private string MyName;
        private ISceneHolder MyParent;
        private FrameScripts MyScripts;
        private List<Guide> MyGuides = new List<Guide>();
        /// <summary>
        /// Only written to XML when true, and only read back when the attribute is present.
        /// </summary>
        private bool MyChosen;

        /////////////Constructors

        public Scene(ISceneHolder NewParent)
        {
            // The default name is always the localized word plus "1". Names already used by
            // sibling scenes are not checked.
            MyName = Lang.Get("Scene") + "1";
            MyParent = NewParent;
            MyScripts = new FrameScripts(this);
            // Every constructor subscribes to the global change event so the cached last time
            // follows edits made to layers and scripts.
            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
        }

        public Scene(ISceneHolder NewParent, XmlNode Root)
        {
            MyParent = NewParent;
            // A missing name attribute falls back to the same default name as a new scene.
            if (Root.Attributes["name"] != null)
            {
                MyName = Root.Attributes["name"].Value;
            }
            else
            {
                MyName = Lang.Get("Scene") + "1";
            }

            if (Root.Attributes["chosen"] != null)
            {
                // Convert.ToBoolean accepts "True" or "False" in any case, which matches what
                // ToXml writes. Any other text throws a FormatException.
                MyChosen = Convert.ToBoolean(Root.Attributes["chosen"].Value);
            }

            for (XmlNode N = Root.FirstChild; N != null; N = N.NextSibling)
            {
                // Child element names are lowercased before matching, so tag case does not matter.
                // Elements other than layer, guides and scripts are ignored.
                switch (Tools.StringToLower(N.Name))
                {
                    case "layer":
                        Layer L = new Layer(this, N);
                        MyLayers.Add(L);
                        // The last time is built as the maximum over layers as they load. For
                        // example, layers ending at 40 and 25 leave it at 40.
                        if (L.LastTime > MyLastTime)
                        {
                            MyLastTime = L.LastTime;
                        }
                        break;
                    case "guides":
                        // LoadGuides clears the list first, so if there are several guides
                        // elements, only the last one is kept.
                        LoadGuides(N);
                        break;
                    case "scripts":
                        MyScripts = new FrameScripts(this, N);
                        if (MyScripts.LastTime > MyLastTime)
                        {
                            MyLastTime = MyScripts.LastTime;
                        }
                        break;
                }
            }

            // If the node has no scripts element, an empty script set is created so MyScripts is
            // never null after construction.
            if (MyScripts == null)
            {
                MyScripts = new FrameScripts(this);
            }

            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
        }

        /// <summary>
        /// Deep copy: each layer and guide is duplicated, the layers are given this scene as their
        /// owner, and the scripts are duplicated the same way. Parent, name and last time are
        /// copied over directly.
        /// </summary>
        public Scene(Scene OldScene)
        {
            MyLastTime = OldScene.LastTime;
            MyParent = OldScene.Parent;
            MyName = OldScene.Name;
            for(int i = 0; i<OldScene.LayerCount; i++)
            {
                MyLayers.Add(OldScene[i].Duplicate(this));
            }

            for(int i = 0; i<OldScene.GuideCount; i++)
            {
                MyGuides.Add(OldScene.GetGuide(i).Duplicate());
            }
            MyScripts = OldScene.Scripts.Duplicate(this);

            GlobalChange.OnValueChanged += new VObjectString(GlobalChange_OnValueChanged);
        }

        public Scene Duplicate()
        {
            return new Scene(this);
        }

        /// <summary>
        /// Deep structural equality that depends on order. The cheap scalar and count checks come
        /// first, then layers and guides are compared pairwise by index, and then the scripts.
        /// Parent and Chosen are not compared.
        /// </summary>
        public bool Match(Scene OldScene)
        {
            if (OldScene == null)
            {
                return false;
            }

            if (MyLastTime != OldScene.LastTime)
            {
                return false;
            }

            if (MyName != OldScene.Name)
            {
                return false;
            }
            
            if (MyLayers.Count != OldScene.LayerCount)
            {
                return false;
            }

            if (MyGuides.Count != OldScene.GuideCount)
            {
                return false;
            }

            // The counts were already checked to be equal, so indexing MyLayers with OldScene's
            // range stays in bounds.
            for (int i = 0; i < OldScene.LayerCount; i++)
            {
                if (!MyLayers[i].Match(OldScene[i]))
                {
                    return false;
                }
            }


            for(int i = 0; i<OldScene.GuideCount; i++)
            {
                if (!MyGuides[i].Match(OldScene.GetGuide(i)))
                {
                    return false;
                }
            }


            if (!MyScripts.Match(OldScene.Scripts))
            {
                return false;
            }

            return true;
        }

        public double GetEditorImageRatio()
        {
            return 1;
        }

        /// <summary>
        /// Returns true as soon as one sprite meets all of these: a positive Count, a library item
        /// that exists, an item type in the input group, and a non-empty ScriptId. Sprites whose
        /// item name is not in the library are skipped.
        /// </summary>
        public bool HasInputValues()
        {
            Library MyLibrary = Parent.Library;
            ILibraryItem Item;
            Sprite S;
            for (int i = 0; i < MyLayers.Count; i++)
            {
                for (int ii = 0; ii < MyLayers[i].Count; ii++)
                {
                    S = MyLayers[i][ii];
                    if (S.Count > 0)
                    {
                        Item = MyLibrary[S.ItemName];
                        if (Item != null)
                        {
                            if (Item.Type == LibraryItemTypes.InputMultilineText ||
                                Item.Type == LibraryItemTypes.InputText ||
                                Item.Type == LibraryItemTypes.InputSelect ||
                                Item.Type == LibraryItemTypes.InputPassword ||
                                Item.Type == LibraryItemTypes.InputHidden ||
                                Item.Type == LibraryItemTypes.InputCheckbox ||
                                Item.Type == LibraryItemTypes.InputOption)
                            {
                                if (!String.IsNullOrEmpty(S.ScriptId))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This filter tests only the type of the sender. A change in any layer or script triggers
        /// a full recompute, but the recompute reads only this scene's own data. The scene's own
        /// AddItem and RemoveItem notifications pass the Scene as sender, so they do not pass this
        /// test.
        /// </summary>
        private void GlobalChange_OnValueChanged(object Value1, string Value2)
        {
            if (Value1 is FrameScripts || Value1 is ScriptFrame || Value1 is Layer)
            {
                switch (Value2)
                {
                    case "AddItem":
                    case "RemoveItem":
                    case "LastTime":
                    case "Time":
                        // The old value is kept so that "LastTime" is only announced when the
                        // recomputed value actually changed. This stops listeners from being
                        // notified on every edit.
                        int i = MyLastTime; //save for later check
                        MyLastTime = 0;
                        for(int ii = 0; ii<MyLayers.Count; ii++)
                        {
                            if (MyLastTime < MyLayers[ii].LastTime)
                            {
                                MyLastTime = MyLayers[ii].LastTime;
                            }
                        }
                        // The scripts count toward the total as well. For example, layers ending
                        // at 40 and 25 with scripts ending at 60 give a last time of 60.
                        if (MyScripts.LastTime > MyLastTime)
                        {
                            MyLastTime = MyScripts.LastTime;
                        }
                        if (MyLastTime != i)
                        {
                            GlobalChange.ChangeValue(this, "LastTime");
                        }
                        break;
                }
            }
        }

        //////Properties


        public string Name
        {
            get { return MyName; }
            set
            {
                // The notification is raised only on a real change, so setting the same name again
                // is silent.
                if (MyName != value)
                {
                    MyName = value;
                    GlobalChange.ChangeValue(this, "Name");
                }
            }
        }

        public FrameScripts Scripts
        {
            get
            {
                return MyScripts;
            }
        }

        public ISceneHolder Parent
        {
            get { return MyParent; }
        }

        public object ParentItem
        {
            get
            {
                return MyParent;
            }
            set
            {
                // The setter casts to Movie, so assigning any other type throws
                // InvalidCastException, even though the field is typed as ISceneHolder.
                MyParent = (Movie)value;
            }
        }

        public int LastTime
        {
            get { return MyLastTime; }
        }

        //Methods
        public GrabDetails OnMouseMove(ISceneHolder MyMovie, bool Edit, ITimelineFrame CurrentFrame, int X, int Y)
        {
            // Layers are asked from index 0 downward, so the topmost layer that reports a grab
            // wins. The CurrentFrame argument is not used.
            GrabDetails D = null;
            for (int i = 0; i < MyLayers.Count; i++)
            {
                D = MyLayers[i].OnMouseMove(MyMovie, Edit, X, Y);
                if (D != null)
                {
                    return D;
                }
            }
            return null;
        }


        public void LoadGuides(XmlNode N)
        {
            // The existing guides are replaced rather than merged. Only children named guide (in
            // any case) are loaded.
            MyGuides.Clear();
            for (XmlNode G = N.FirstChild; G != null; G = G.NextSibling)
            {
                switch (ZalneMex.Tools.StringToLower(G.Name))
                {
                    case "guide":
                        MyGuides.Add(new Guide(G));
                        break;
                }
            }
        }

        public void AddGuide(bool NewVertical, double NewValue)
        {
            MyGuides.Add(new Guide(NewVertical, NewValue));
            GlobalChange.ChangeValue(this, "AddGuide");
        }

        public void RemoveGuide(Guide NewGuide)
        {
            // Removes only the first entry that is the same reference. The guide lock on the
            // parent is released, and the notification is raised, even if nothing matched.
            for (int i = 0; i < MyGuides.Count; i++)
            {
                if (MyGuides[i] == NewGuide)
                {
                    MyGuides.RemoveAt(i);
                    break;
                }
            }
            Parent.LockGuide = false;
            GlobalChange.ChangeValue(this, "RemoveGuide");
        }

        public void ClearGuides()
        {
            MyGuides.Clear();
            // Clearing uses the same "RemoveGuide" notification as removing a single guide.
            GlobalChange.ChangeValue(this, "RemoveGuide");
        }

        public int GuideCount
        {
            get { return MyGuides.Count; }
        }

        public Guide GetGuide(int Index)
        {
            return MyGuides[Index];
        }

        /// <summary>
        /// Inserts at the given position and raises "AddItem". Because the sender is the Scene,
        /// this does not update MyLastTime through the change handler.
        /// </summary>
        public void AddLayer(int Index, Layer NewLayer)
        {
            MyLayers.Insert(Index, NewLayer);
            GlobalChange.ChangeValue(this, "AddItem");
        }

        public void RemoveLayer(Layer NewLayer)
        {
            MyLayers.Remove(NewLayer);
            GlobalChange.ChangeValue(this, "RemoveItem");
        }

        /// <summary>
        /// Appends without raising a notification and raises the cached last time directly. This
        /// matches what the XML constructor does for loaded layers.
        /// </summary>
        public void AddLayer(Layer NewLayer)
        {
            MyLayers.Add(NewLayer);
            if (NewLayer.LastTime > MyLastTime)
            {
                MyLastTime = NewLayer.LastTime;
            }
        }

        /// <summary>
        /// Redirects every sprite that refers to library item Value1 so it refers to Value2, across
        /// all layers. No change notification is raised.
        /// </summary>
        public void Rename(string Value1, string Value2)
        {
            Layer L;
            for (int i = 0; i < MyLayers.Count; i++)
            {
                L = MyLayers[i];
                for (int ii = 0; ii < L.Count; ii++)
                {
                    if (L[ii].ItemName == Value1)
                    {
                        L[ii].ItemName = Value2;
                    }
                }
            }
        }


        /// <summary>
        /// Layers are tried from the bottom of the stack up, and the first non-null string from a
        /// layer is returned right away. Null means no layer returned anything.
        /// </summary>
        public string PlaySounds(int Time, Dictionary<string, AudioPlayer> Sounds)
        {
            string Out = null;
            for (int i = MyLayers.Count - 1; i >= 0; i--)
            {
                Out = MyLayers[i].PlaySounds(Time, Parent.Library, Sounds);
                if (Out != null)
                {
                    return Out;
                }
            }
            return null;
        }

        public int LayerCount
        {
            get
            {
                return MyLayers.Count;
            }
        }

        public Layer this[int Index]
        {
            get
            {
                return MyLayers[Index];
            }
        }


        /// <summary>
        /// The undo-list counterpart of AddLayer. Items that are not Layer objects are ignored
        /// without any error.
        /// </summary>
        public void AddItem(int Index, object NewItem)
        {
            if (NewItem is Layer)
            {
                MyLayers.Insert(Index, (Layer)NewItem);
                GlobalChange.ChangeValue(this, "AddItem");
            }
        }

        public void RemoveItem(object NewItem)
        {
            if (NewItem is Layer)
            {
                MyLayers.Remove((Layer)NewItem);
                GlobalChange.ChangeValue(this, "RemoveItem");
            }
        }

        public Layer AddLayer()
        {
            // Finds the lowest unused numeric suffix. If the localized word is W and layers W1 and
            // W2 exist, ii goes 1 (taken), 2 (taken), 3 (free), and the layer is named W3.
            int ii = 0;
            bool Found = false;
            string Nom = Lang.Get("Layer");
            int i;
            do
            {
                Found = false;
                ii++;
                for (i = 0; i < MyLayers.Count; i++)
                {
                    if (MyLayers[i].Name == Nom + ii)
                    {
                        Found = true;
                        break;
                    }
                }
            } while (Found);
            Layer NewLayer = new Layer(this);
            NewLayer.Name = Nom + ii;
            // The undo entry is recorded before the insertion, at index 0, which is the same
            // position AddLayer uses. Then the document's saved flag is cleared.
            LocalChange.Get(Parent).Undo.AddItem(this, 0, NewLayer);
            AddLayer(0, NewLayer);
            LocalChange.Saved = false;
            return NewLayer;
        }

        public string ToXml()
        {
            System.Text.StringBuilder C = new System.Text.StringBuilder();
            // The name goes through attribute encoding so quotes and other markup characters in it
            // stay valid XML.
            C.Append("\t<Scene name=\"" + Tools.AttEncode(Name) + "\"");
            if (Chosen)
            {
                // A bool concatenated into a string gives "True", which the XML constructor reads
                // back with Convert.ToBoolean.
                C.Append(" chosen=\"" + Chosen + "\"");
            }
            C.Append(">\r\n");
            for(int i = 0; i<MyLayers.Count; i++)
            {
                C.Append(MyLayers[i].ToXml());
            }
            // The Guides element and the scripts are left out when they are empty. On load, a
            // missing scripts element yields an empty script set anyway.
            if (GuideCount > 0)
            {
                C.Append("\t\t<Guides>\r\n");
                for (int i = 0; i < MyGuides.Count; i++)
                {
                    C.Append(MyGuides[i].ToXml());
                }
                C.Append("\t\t</Guides>\r\n");
            }

            if (MyScripts != null && MyScripts.Count > 0)
            {
                C.Append(MyScripts.ToXML());
            }
            C.Append("\t</Scene>\r\n");
            return C.ToString();
        }

        public RenderImage GetEditorImage()
        {
            return ImageManager.Get("Scene");
        }

        public LangText GetEditorName()
        {
            // Produces "~" followed by the runtime type name, so for this class the text is
            // "~Scene".
            return new LangText("~" + GetType().Name);
        }

        public void RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State)
        {
            // The script id becomes a second, quoted line under the name.
            if (!String.IsNullOrEmpty(ScriptId))
            {
                Name += "\r\n\"" + ScriptId + "\"";
            }
            // The thumbnail has a 3:2 aspect and sits 2 pixels inside the box on the left. For
            // example, a 200x40 box gives a 59x39 thumbnail, and the text area starts at Left+64.
            Rectangle MovieBox = new Rectangle(Box.Left + 2, Box.Top + 2, (int)(Box.Height * 1.5) - 1, Box.Height - 1);
            QuickRender(Canvas, MovieBox);
            // Name can only be null here when ScriptId was empty, because appending to a null
            // string in C# produces a non-null string.
            if (Name != null)
            {
                Art.DrawTextInCenterLeft(Canvas, Name, Art.TextHeight, TextBrush, new Rectangle(Box.Left + (int)(Box.Height * 1.5) + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
            }
        }

        private void QuickRender(RenderGraphics Canvas, Rectangle Bounds)
        {
            Canvas.Rough();

            // The thumbnail always shows the scene at time 0.
            double PreviewTime = 0;
            if (Parent != null)
            {
                int Width = Parent.Width;
                int Height = Parent.Height;
                MovieScale Scale = Parent.Scale;
                BackImageScale ImageScale = Parent.BackgroundImageScale;

                // The guard on positive size prevents a division by zero in the scale factors
                // below. Without a parent or with a zero size, nothing is drawn.
                if (Width > 0 && Height > 0)
                {
                    double LocalScaleX = 1;
                    double LocalScaleY = 1;

                    int X = Bounds.Left;
                    int Y = Bounds.Top;

                    switch (Scale)
                    {
                        case MovieScale.Center:
                        case MovieScale.TopLeft:
                        case MovieScale.Top:
                        case MovieScale.TopRight:
                        case MovieScale.Right:
                        case MovieScale.BottomRight:
                        case MovieScale.Bottom:
                        case MovieScale.BottomLeft:
                        case MovieScale.Left:
                            // In the plain alignment modes the movie is drawn at its natural size
                            // and centred, whatever the alignment suffix. For example, a 300-wide
                            // movie in 150-wide bounds gets X = Left - 75, and the clip cuts off
                            // the overflow.
                            X = Bounds.Left + (Bounds.Width - Width) / 2;
                            Y = Bounds.Top + (Bounds.Height - Height) / 2;
                            break;
                        case MovieScale.Fill:
                        case MovieScale.FillTopLeft:
                        case MovieScale.FillTop:
                        case MovieScale.FillTopRight:
                        case MovieScale.FillRight:
                        case MovieScale.FillBottomRight:
                        case MovieScale.FillBottom:
                        case MovieScale.FillBottomLeft:
                        case MovieScale.FillLeft:
                            LocalScaleX = Bounds.Width / (double)Width;
                            LocalScaleY = Bounds.Height / (double)Height;
                            // Fill keeps the larger ratio so the movie covers the bounds. For
                            // example, 150x100 bounds and a 300x100 movie give ratios 0.5 and 1,
                            // both become 1, and the sides overflow.
                            if (LocalScaleX > LocalScaleY)
                            {
                                LocalScaleY = LocalScaleX;
                            }
                            else
                            {
                                LocalScaleX = LocalScaleY;
                            }

                            X = Bounds.Left + (int)((Bounds.Width - LocalScaleX * Width) / 2);
                            Y = Bounds.Top + (int)((Bounds.Height - LocalScaleY * Height) / 2);
                            break;
                        case MovieScale.Fit:
                        case MovieScale.FitTopLeft:
                        case MovieScale.FitTop:
                        case MovieScale.FitTopRight:
                        case MovieScale.FitRight:
                        case MovieScale.FitBottomRight:
                        case MovieScale.FitBottom:
                        case MovieScale.FitBottomLeft:
                        case MovieScale.FitLeft:
                            LocalScaleX = Bounds.Width / (double)Width;
                            LocalScaleY = Bounds.Height / (double)Height;
                            // Fit keeps the smaller ratio so the whole movie is visible. In the
                            // same example both ratios become 0.5, the movie is 150x50, and Y =
                            // Top + 25.
                            if (LocalScaleX < LocalScaleY)
                            {
                                LocalScaleY = LocalScaleX;
                            }
                            else
                            {
                                LocalScaleX = LocalScaleY;
                            }

                            X = Bounds.Left + (int)((Bounds.Width - LocalScaleX * Width) / 2);
                            Y = Bounds.Top + (int)((Bounds.Height - LocalScaleY * Height) / 2);
                            break;
                        case MovieScale.Stretch:
                        case MovieScale.HorizontalDocument:
                        case MovieScale.VerticalDocument:
                            // Stretch and the document modes scale each axis on its own, with no
                            // centring. Any mode not listed keeps a scale of 1 with the movie at
                            // the top-left of the bounds.
                            LocalScaleX = Bounds.Width / (double)Width;
                            LocalScaleY = Bounds.Height / (double)Height;
                            break;
                    }

                    // R is the movie's rectangle on the canvas after scaling. The tiling modes
                    // below fill this rectangle rather than the whole bounds.
                    Rectangle R = new Rectangle(X, Y, (int)(Width * LocalScaleX), (int)(Height * LocalScaleY));

                    // The state is saved so the clip that replaces the current one here can be
                    // undone by RestoreState at the end.
                    Canvas.SaveState();
                    Canvas.ClipRectangle(Bounds, GraphicsClipTypes.Replace);
                    if (!Parent.TransparentBackground)
                    {
                        RenderBrush BackBrush = new RenderBrush(Parent.BackColor);
                        Canvas.FillRectangle(BackBrush, Bounds);
                        BackBrush.Dispose();
                    }

                    RenderImage BackImage;
                    if (!String.IsNullOrEmpty(Parent.BackgroundImage) && Parent.Library[Parent.BackgroundImage] is BitmapItem)
                    {
                        BackImage = (RenderImage)Parent.Library[Parent.BackgroundImage].Value;
                        if (BackImage != null)
                        {
                            float ImageFactor;
                            switch (ImageScale)
                            {
                                case BackImageScale.AlwaysFitTopLeft:
                                    // The factor maps movie width to bounds width, and the image
                                    // is scaled by it and anchored at the bounds' top-left corner.
                                    ImageFactor = Bounds.Width / (float)Width;
                                    Canvas.DrawImage(BackImage, Bounds.Left, Bounds.Top, (int)(ImageFactor * BackImage.Width), (int)(ImageFactor * BackImage.Height));
                                    break;
                                case BackImageScale.AlwaysFit:
                                case BackImageScale.AlwaysFitTop:
                                case BackImageScale.AlwaysFitTopRight:
                                case BackImageScale.AlwaysFitRight:
                                case BackImageScale.AlwaysFitBottomRight:
                                case BackImageScale.AlwaysFitBottom:
                                case BackImageScale.AlwaysFitBottomLeft:
                                case BackImageScale.AlwaysFitLeft:
                                case BackImageScale.AlwaysFitCenter:
                                    // This uses the same width-based factor as the top-left case,
                                    // but the image is centred, whatever the alignment suffix.
                                    ImageFactor = Bounds.Width / (float)Width;
                                    Canvas.DrawImage(BackImage,
                                        Bounds.Left + ((Bounds.Width - ImageFactor * BackImage.Width) / 2f),
                                        Bounds.Top + ((Bounds.Height - ImageFactor * BackImage.Height) / 2f),
                                        (float)(int)(ImageFactor * BackImage.Width),
                                        (float)(int)(ImageFactor * BackImage.Height));
                                    break;
                                case BackImageScale.AlwaysFull:
                                case BackImageScale.AlwaysFullTop:
                                case BackImageScale.AlwaysFullTopRight:
                                case BackImageScale.AlwaysFullRight:
                                case BackImageScale.AlwaysFullBottomRight:
                                case BackImageScale.AlwaysFullBottom:
                                case BackImageScale.AlwaysFullBottomLeft:
                                case BackImageScale.AlwaysFullLeft:
                                case BackImageScale.AlwaysFullCenter:
                                    // The larger ratio makes the image cover the bounds, and the
                                    // image is centred.
                                    ImageFactor = Math.Max(Bounds.Width / (float)BackImage.Width, Bounds.Height / (float)BackImage.Height);
                                    Canvas.DrawImage(BackImage,
                                        Bounds.Left + ((Bounds.Width - ImageFactor * BackImage.Width) / 2f),
                                        Bounds.Top + ((Bounds.Height - ImageFactor * BackImage.Height) / 2f),
                                        (float)(int)(ImageFactor * BackImage.Width),
                                        (float)(int)(ImageFactor * BackImage.Height));
                                    break;
                                case BackImageScale.Fit:
                                case BackImageScale.FitTop:
                                case BackImageScale.FitTopRight:
                                case BackImageScale.FitRight:
                                case BackImageScale.FitBottomRight:
                                case BackImageScale.FitBottom:
                                case BackImageScale.FitBottomLeft:
                                case BackImageScale.FitLeft:
                                case BackImageScale.FitCenter:
                                    // The smaller ratio makes the whole image fit inside the
                                    // bounds, and the image is centred.
                                    ImageFactor = Math.Min(Bounds.Width / (float)BackImage.Width, Bounds.Height / (float)BackImage.Height);
                                    Canvas.DrawImage(BackImage,
                                        Bounds.Left + ((Bounds.Width - ImageFactor * BackImage.Width) / 2f),
                                        Bounds.Top + ((Bounds.Height - ImageFactor * BackImage.Height) / 2f),
                                        (float)(int)(ImageFactor * BackImage.Width),
                                        (float)(int)(ImageFactor * BackImage.Height));
                                    break;
                                case BackImageScale.Stretch:
                                    Canvas.DrawImage(BackImage, Bounds);
                                    break;
                                case BackImageScale.Tile:
                                    RenderBrush BackBrush = new RenderBrush(BackImage);
                                    Canvas.FillRectangle(BackBrush, R);
                                    BackBrush.Dispose();
                                    break;
                                case BackImageScale.TileHorizontal:
                                    BackBrush = new RenderBrush(BackImage);
                                    // Only a single strip is filled, as tall as the image or as R
                                    // if R is shorter.
                                    Canvas.FillRectangle(BackBrush, new Rectangle(R.Left, R.Top, R.Width, Math.Min(R.Height, BackImage.Height)));
                                    BackBrush.Dispose();
                                    break;
                                case BackImageScale.TileVertical:
                                    BackBrush = new RenderBrush(BackImage);
                                    // Only a single column is filled, as wide as the image or as R
                                    // if R is narrower.
                                    Canvas.FillRectangle(BackBrush, new Rectangle(R.Left, R.Top, Math.Min(R.Width, BackImage.Width), R.Height));
                                    BackBrush.Dispose();
                                    break;
                            }
                        }
                    }

                    bool FilterUsed = false;
                    // Layers are painted from the last index to 0, so index 0 ends up on top.
                    for (int i = LayerCount - 1; i >= 0; i--)
                    {
                        MyLayers[i].Render(Canvas, Bounds, PreviewTime, Parent.Library, X, Y, LocalScaleX, LocalScaleY, ref FilterUsed, false, null);
                    }
                    Canvas.RestoreState();
                    Canvas.Smooth();
                }
            }
        }


        public bool AllowMultiChoose
        {
            // Only one scene can be chosen at a time in a chooser.
            get { return false; }
        }

        public bool Chosen
        {
            get { return MyChosen; }
            // Setting this raises no change notification. The value is only persisted through
            // ToXml.
            set { MyChosen = value; }
        }
    }
}
