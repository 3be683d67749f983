/*
 * Data-free path element whose Type, Start, marks a shape's beginning.
 */
using System;

namespace DalraNia.Animation {
    internal struct ShapeOpen : ShapeElement {
        public ShapeElementTypes Type {
            get { return ShapeElementTypes.Start; }
        }
    }
}
