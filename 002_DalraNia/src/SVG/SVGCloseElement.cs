/*
 * Represents an SVG path close command; a lowercase command letter sets Relative, and the
 * parameterless constructor leaves it false.
 */
using System;
using System.Collections.Generic;

namespace DalraNia.SVG {
    class SVGCloseElement:ISVGElement {
        bool MyRelative;

        public SVGCloseElement(List<string> Values) {
            MyRelative = char.IsLower(Values[0][0]);
        }
        public SVGCloseElement() {
        }

        public bool Relative {
            get {
                return MyRelative;
            }
        }

        public SVGElementTypes Type {
            get {
                return SVGElementTypes.Close;
            }
        }
    }
}
