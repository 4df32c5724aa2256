/*
 * Stores program settings and window placement in one XML file, through a native document that
 * this class allocates and frees. The file is read lazily, on the first access to any section.
 * Every setter writes the whole file back at once, so each SetInt or SaveForm is a full save.
 * Settings are attributes of one section, and each form gets its own child of another section,
 * keyed by the form's Name. Dispose ends the document's lifetime.
 */
using System;

namespace DotNetLib
{
    public class AppConfig : IDisposable
    {
        /// <summary>
        /// Native document owned by this instance. It is constructed in the constructor and
        /// destroyed and freed in Dispose, and it stays null when the allocation returned null.
        /// </summary>
        unsafe TXML.Document* doc;
        string cfgFilename;

        public unsafe AppConfig(std.NativeString* cfg_filename)
        {
            // The text is copied into a managed string, so the caller's native string need not
            // outlive this object.
            cfgFilename = new String(Module1.GetCString(cfg_filename));
            // Raw 32-byte block. The document is constructed in place on it by the next call, so
            // constructing and freeing are separate steps, both here and in Dispose.
            TXML.Document* mem = (TXML.Document*)Module1.@new(32u);
            try
            {
                doc = mem != null ? Module1.ConstructDocument(mem) : (TXML.Document*)0;
            }
            catch
            {
                // If construction throws, the raw block is freed before the exception continues,
                // because doc was never set and Dispose could not reach the block.
                Module1.delete(mem);
                throw;
            }
        }

        public virtual unsafe void Dispose()
        {
            TXML.Document* document = doc;
            if (document != null)
            {
                Module1.DestroyDocument(document);
                Module1.delete(document);
                // Clearing the pointer makes a second Dispose do nothing.
                doc = (TXML.Document*)0;
            }
        }

        public unsafe TXML.Node* GetRoot()
        {
            return Module1.GetRoot(doc);
        }
        // Form bounds and state are kept in the config file: <root><Forms><Name x= y= w= h= state= /></Forms></root>.
        bool loaded;

        /// <summary>
        /// Returns the child of &lt;Forms&gt; named after the form, creating it empty when it is
        /// missing. Creating it alone does not save the file.
        /// </summary>
        unsafe TXML.Node* FormNode(string name)
        {
            return TXML.Node.GetOrAddChild(Section("Forms"), name);
        }

        unsafe TXML.Node* Section(string name)
        {
            // The file is loaded only once, on the first section access, so every getter and
            // setter works on the file's contents. If Load throws, loaded stays false and the next
            // access tries again.
            if (!loaded)
                TXML.Document.Load(doc, cfgFilename);
            loaded = true;
            return TXML.Node.GetOrAddChild(GetRoot(), name);
        }

        // Program settings are attributes of <root><Settings .../></root>; def when one was never saved.
        public unsafe int GetInt(string name, int def)
        {
            int v;
            // A missing attribute and text that is not an integer both give def. For example, "12"
            // gives 12 and "abc" gives def.
            return int.TryParse(TXML.Node.GetAttr(Section("Settings"), name), out v) ? v : def;
        }

        public unsafe void SetInt(string name, int value)
        {
            TXML.Node.SetAttr(Section("Settings"), name, value.ToString());
            // Each call saves the whole document, not just this attribute.
            TXML.Document.Save(doc, cfgFilename);
        }

        // Returns false when the form was never saved (it keeps its own place then).
        public unsafe bool LoadForm(System.Windows.Forms.Form form)
        {
            TXML.Node* n = FormNode(form.Name);
            // SaveForm always writes w together with x, y, h and state, so the presence of w is
            // taken to mean that the form was saved before.
            if (TXML.Node.GetAttr(n, "w") == null)
                return false;
            // Manual placement lets the bounds set below take effect, instead of the form's own
            // start position.
            form.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            System.Drawing.Rectangle r = new System.Drawing.Rectangle(int.Parse(TXML.Node.GetAttr(n, "x")), int.Parse(TXML.Node.GetAttr(n, "y")), int.Parse(TXML.Node.GetAttr(n, "w")), int.Parse(TXML.Node.GetAttr(n, "h")));
            form.Bounds = r;
            // Mono scales a form to its font on Load: the saved size goes back after that, else it grows each time
            form.Load += delegate { form.Bounds = r; };
            // Only the exact text "Maximized" reopens the window maximized. Any other value leaves
            // it in the normal state at the saved bounds.
            if (TXML.Node.GetAttr(n, "state") == "Maximized")
                form.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            return true;
        }

        public unsafe void SaveForm(System.Windows.Forms.Form form)
        {
            TXML.Node* n = FormNode(form.Name);
            // When the form is maximized or minimized, RestoreBounds gives the normal-state
            // rectangle, so the next start restores that size rather than the maximized one.
            System.Drawing.Rectangle r = form.WindowState == System.Windows.Forms.FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
            TXML.Node.SetAttr(n, "x", r.X.ToString());
            TXML.Node.SetAttr(n, "y", r.Y.ToString());
            TXML.Node.SetAttr(n, "w", r.Width.ToString());
            TXML.Node.SetAttr(n, "h", r.Height.ToString());
            // A minimized form is saved as Normal, so it reopens restored rather than minimized.
            TXML.Node.SetAttr(n, "state", form.WindowState == System.Windows.Forms.FormWindowState.Maximized ? "Maximized" : "Normal");
            TXML.Document.Save(doc, cfgFilename);
        }
    }
}
