/*
 * Data-free path element whose Type marks the shape as closed.
 */
using System;

namespace DalraNia.Animation {
    internal struct ShapeClose : ShapeElement {
        public ShapeElementTypes Type {
            get { return ShapeElementTypes.Close; }
        }
    }
}
