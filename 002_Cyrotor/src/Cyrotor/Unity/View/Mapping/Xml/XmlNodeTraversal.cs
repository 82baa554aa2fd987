/*
 * Depth-first walker over XmlNode trees. The public Traverse overloads call Reset once and then
 * recurse through the protected Traverse(ref XmlNode). A typed node calls methods named
 * "OnEnter"+Type and "OnLeave"+Type on the runtime class, through reflection, before and after its
 * children. Evaluate returns true by default, so the base class lets every condition pass; a
 * subclass can override it.
 */
namespace Cyrotor.Unity.View.Mapping.Xml
{
    using System;
    using System.Reflection;

    public abstract class XmlNodeTraversal
    {
        public XmlNodeTraversal()
        {
        }

        public virtual void Reset()
        {
        }

        public void Traverse(XmlNode node)
        {
            this.Reset();

            if (node == null)
            {
                return;
            }

            this.Traverse(ref node);
        }

        public void Traverse(XmlNode[] nodes)
        {
            this.Reset();

            if (nodes == null)
            {
                return;
            }

            for (int i = 0; i < nodes.Length; i++)
            {
                if (nodes[i] != null)
                {
                    this.Traverse(ref nodes[i]);
                }
            }
        }

        /// <summary>
        /// Called only for nodes with a non-empty Condition.
        /// </summary>
        protected virtual bool Evaluate(XmlNode node)
        {
            return true;
        }

        /// <summary>
        /// With these flags, Type "Variation" matches a public or private instance method named
        /// OnEnterVariation in any letter case. The method receives the node as its single
        /// argument.
        /// </summary>
        protected virtual void Reflect(string method, params object[] parameters)
        {
            BindingFlags flags = 0;
            flags |= BindingFlags.NonPublic;
            flags |= BindingFlags.Public;
            flags |= BindingFlags.IgnoreCase;
            flags |= BindingFlags.InvokeMethod;
            flags |= BindingFlags.Instance;
            this.Reflect(method, flags, parameters);
        }

        protected virtual void Reflect(string method, BindingFlags flags, params object[] parameters)
        {
            MethodInfo onEnter = this.GetType().GetMethod(method, flags);
            if (onEnter != null)
            {
                try
                {
                    // Exceptions from the handler are swallowed, so traversal goes on to the
                    // children and to OnLeave.
                    onEnter.Invoke(this, parameters);
                }
                catch
                {
                }
            }
        }

        protected virtual void Traverse(ref XmlNode node)
        {
            // A failed condition skips the node, its children and its OnLeave call.
            if (!string.IsNullOrEmpty(node.Condition) && !this.Evaluate(node))
            {
                return;
            }

            if (!string.IsNullOrEmpty(node.Type))
            {
                this.Reflect("OnEnter" + node.Type, node);

                if (node.Nodes != null)
                {
                    foreach (XmlNode child in node.Nodes)
                    {
                        // Children go through the protected overload, so Reset is not called
                        // between children.
                        XmlNode current = child;
                        if (current != null)
                        {
                            this.Traverse(ref current);
                        }
                    }
                }

                this.Reflect("OnLeave" + node.Type, node);
            }
            else
            {
                if (node.Nodes != null)
                {
                    foreach (XmlNode child in node.Nodes)
                    {
                        XmlNode current = child;
                        if (current != null)
                        {
                            this.Traverse(ref current);
                        }
                    }
                }
            }
        }
    }
}
