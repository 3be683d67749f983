/*
 * Reads an SVG linearGradient into a two-colour form: start and end colour and opacity from the
 * first and last stop, plus one angle in degrees for the direction from x1,y1 to x2,y2. The
 * constructor records any xlink:href target id, and Load fills the fields from the element.
 * UpdateLink has to be called later, once the style sheet holds the target's id, to copy stops
 * from that target. Render and Convert do nothing, so the gradient adds nothing to output by
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using DalraNia.VectorDrawing;
using ZalneMex.Render;
using ZalneMex;

namespace DalraNia.SVG
{
  internal class SVGLinearGradient : ISVGObject
  {
    private ISVGObject MyParent;
    private SVGStyle MyStyle;
    private string MyId;
    /// <summary>
    /// These defaults apply when no stops are present: opaque black at both ends.
    /// </summary>
    private Color MyStartColor = RenderColors.Black;
    private Color MyEndColor = RenderColors.Black;
    private double MyStartOpacity = 1;
    private double MyEndOpacity = 1;
    private double MyAngle;
    /// <summary>
    /// True when this element gave any of x1, y1, x2 or y2; UpdateLink then keeps this angle
    /// instead of taking the linked one.
    /// </summary>
    private bool MyOwnAngle;

    //UPDATED VIA LINK
    private string MyLink;

    public SVGLinearGradient() { }

    public SVGLinearGradient(System.Xml.XmlNode Node, ISVGObject NewParent, SVGStyleSheet SS)
    {
      MyParent = NewParent;
      if (Node.Attributes["xlink:href"] != null)
      {
        MyLink = Node.Attributes["xlink:href"].Value;
        // A leading "#" is removed so the value matches the ids under which objects are added to
        // SVGStyleSheet.
        if (MyLink.StartsWith("#"))
        {
          MyLink = MyLink.Substring(1);
        }
      }
      Load(Node, SS);
    }

    /// <summary>
    /// Copies colours and opacities from the linked gradient after resolving that gradient's own
    /// link first. A radial source leaves the angle unchanged. MyLink is cleared before that, so
    /// later calls, and a cycle back to this gradient, do nothing.
    /// </summary>
    public void UpdateLink(SVGStyleSheet SS)
    {
      if (!string.IsNullOrEmpty(MyLink))
      {
        ISVGObject link = SS.GetObject(MyLink);
        MyLink = null;
        if (link != null && link.Type == SVGObjectTypes.LinearGradient)
        {
          SVGLinearGradient linlink = (SVGLinearGradient)link;
          linlink.UpdateLink(SS);
          this.MyStartColor = linlink.StartColor;
          this.MyEndColor = linlink.EndColor;
          this.MyStartOpacity = linlink.StartOpacity;
          this.MyEndOpacity = linlink.EndOpacity;
          if (!MyOwnAngle)
          {
            this.MyAngle = linlink.Angle;
          }
        }
        else if (link != null && link.Type == SVGObjectTypes.RadialGradient)
        {
          SVGRadialGradient radlink = (SVGRadialGradient)link;
          radlink.UpdateLink(SS);
          this.MyStartColor = radlink.StartColor;
          this.MyEndColor = radlink.EndColor;
          this.MyStartOpacity = radlink.StartOpacity;
          this.MyEndOpacity = radlink.EndOpacity;
        }
        MyLink = null;
      }
    }

    #region ISVGObject Members

    public string Id { get { return MyId; } }

    public Color StartColor { get { return MyStartColor; } }

    public Color EndColor { get { return MyEndColor; } }

    public double StartOpacity { get { return MyStartOpacity; } }

    public double EndOpacity { get { return MyEndOpacity; } }

    public double Angle { get { return MyAngle; } }

    public SVGStyle Style { get { return MyStyle; } }

    public ISVGObject Parent { get { return MyParent; } }

    private void Load(XmlNode Node, SVGStyleSheet SS)
    {
      if (Node.Attributes["id"] != null)
      {
        MyId = Node.Attributes["id"].Value;
      }

      // Missing coordinates count as 0, so giving only x2="1" yields the direction (1,0) and an
      // angle of 0.
      double x1 = 0;
      double y1 = 0;
      double x2 = 0;
      double y2 = 0;
      bool useang = false;

      if (Node.Attributes["x1"] != null)
      {
        x1 = Tools.ToDouble(Node.Attributes["x1"].Value);
        useang = true;
      }
      if (Node.Attributes["x2"] != null)
      {
        x2 = Tools.ToDouble(Node.Attributes["x2"].Value);
        useang = true;
      }

      if (Node.Attributes["y1"] != null)
      {
        y1 = Tools.ToDouble(Node.Attributes["y1"].Value);
        useang = true;
      }
      if (Node.Attributes["y2"] != null)
      {
        y2 = Tools.ToDouble(Node.Attributes["y2"].Value);
        useang = true;
      }

      if (useang)
      {
        MyAngle = GetAng(x2 - x1, y2 - y1);
        MyOwnAngle = true;
      }

      XmlNode n = Node.FirstChild;
      List<SVGStop> stops = new List<SVGStop>();
      while (n != null)
      {
        switch (Tools.StringToLower(n.Name))
        {
          case "stop":
            stops.Add(new SVGStop(n));
            break;
          case "#significant-whitespace":
            break;
        }
        n = n.NextSibling;
      }

      // Only the first and last stops are used and middle stops are ignored; a single stop gives
      // the same colour at both ends. UpdateLink later overwrites these values if it finds a
      // linked gradient.
      if (stops.Count > 0)
      {
        this.MyStartColor = stops[0].Color;
        this.MyEndColor = stops[stops.Count - 1].Color;
        this.MyStartOpacity = stops[0].Opacity;
        this.MyEndOpacity = stops[stops.Count - 1].Opacity;
      }
    }

    /// <summary>
    /// Radians per degree, so dividing an angle in radians by this value gives degrees.
    /// </summary>
    double Rad = Math.PI / 180;//RADIANS

    /// <summary>
    /// Returns the direction of (AX, AY) in degrees, from 0 up to 360. It takes the first-quadrant
    /// angle of the absolute values and mirrors it according to the signs. For AX=1 and AY=-1,
    /// atan(1) is 45 and the AY&lt;0 branch returns 315. For AX=0 with a positive AY, the division
    /// gives infinity and the result is 90.
    /// </summary>
    private double GetAng(double AX, double AY)
    {
      double Ang = Math.Atan(Math.Abs(AY) / Math.Abs(AX));
      Ang = Math.Abs(Ang);
      Ang /= Rad;
      if (AX < 0 && AY < 0)
      {
        Ang = 180 + Ang;
      }
      else if (AX < 0 && AY >= 0)
      {
        Ang = 180 - Ang;
      }
      else if (AY < 0 && AX >= 0)
      {
        Ang = 360 - Ang;
      }
      return Ang;
    }

    public SVGObjectTypes Type { get { return SVGObjectTypes.LinearGradient; } }

    public void Render(ZalneMex.Render.RenderGraphics Canvas) { }

        public void Convert(DrawingData Data,ConvertState State,int Quality){ }

    #endregion
  }
}
