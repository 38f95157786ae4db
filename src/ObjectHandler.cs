/*
 * Wraps an object in a tree of handlers, with one child handler per attribute type reported by
 * ObjectInfo for the wrapped object's runtime type. Edits are routed by attribute name to a child
 * and applied through that type's apply delegate, which returns a handler. Compiling is also
 * delegated per type through ObjectInfo, and type info is looked up again on each call rather than
 * stored.
 */
using Microsoft.Xna.Framework.Content;
using System;
using System.Collections.Generic;

namespace InfiniteCave
{
    public class ObjectHandler
    {
        public ObjectHandler parent;
        public object wrappedObject;
        public List<string> data;
        public ObjectHandler[] attributes;
        public int target;
        public Type subType;

        public ObjectHandler(object wrappedObject, ObjectHandler parent)
        {
            ObjectInfo info = ObjectInfo.GetObjectInfo(wrappedObject.GetType());

            this.wrappedObject = wrappedObject;
            this.parent = parent;
            this.data = null;

            GenerateHandlers(info.attributeTypes);

            target = -1;
            subType = null;
        }

        public ObjectHandler Apply(string attribute, string action, string value)
        {
            // IndexOf returns -1 for an unknown attribute name, which makes this index throw.
            return attributes[ObjectInfo.GetObjectInfo(wrappedObject.GetType()).attributes.IndexOf(attribute)].Apply(action, value);
        }

        public ObjectHandler Apply(string action, string value)
        {
            // Whatever handler the type's apply delegate returns is passed back to the caller.
            return ObjectInfo.GetObjectInfo(wrappedObject.GetType()).apply(this, action, value);
        }

        public object CompileAndGetAttribute(string attribute)
        {
            ObjectHandler attributeHandler = attributes[ObjectInfo.GetObjectInfo(wrappedObject.GetType()).attributes.IndexOf(attribute)];

            // The child is compiled using its own runtime type's info, not the parent's.
            ObjectInfo.GetObjectInfo(attributeHandler.wrappedObject.GetType()).compile(attributeHandler);

            // This reads the child's wrappedObject after compiling, so it returns whatever compile
            // leaves there.
            return attributeHandler.wrappedObject;
        }

        public void Compile()
        {
            ObjectInfo.GetObjectInfo(wrappedObject.GetType()).compile(this);
        }

        void GenerateHandlers(List<Type> types)
        {
            attributes = new ObjectHandler[types.Count];
            for (int i = 0; i < types.Count; i++)
            {
                // Children are generated with a null object and this handler as parent, in the
                // same order as the type's attribute list, so that name lookups by index line up.
                attributes[i] = ObjectInfo.GetObjectInfo(types[i]).generate(null, this);

                Type t = types[i];
                // For a List<T> attribute, the child's subType records T.
                if (t.IsGenericType && types[i].GetGenericTypeDefinition().Equals(ObjectInfo.GenericListType))
                {
                    attributes[i].subType = t.GenericTypeArguments[0];
                }
            }
        }
    }
}
