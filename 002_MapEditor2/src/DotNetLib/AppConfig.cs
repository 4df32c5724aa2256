using System;

namespace DotNetLib
{
    public class AppConfig : IDisposable
    {
        unsafe TXML.Document* doc;
        string cfgFilename;

        public unsafe AppConfig(std.NativeString* cfg_filename)
        {
            cfgFilename = new String(Module1.ctstr(cfg_filename));
            TXML.Document* mem = (TXML.Document*)Module1.new_cppmem(32u);
            try
            {
                // Native memory of 32 bytes is built in place; if the constructor throws, the
                // block is freed here before rethrowing so it does not leak.
                doc = mem != null ? Module1.Document_ctor(mem) : (TXML.Document*)0;
            }
            catch
            {
                Module1.delete_cppmem(mem);
                throw;
            }
        }

        public virtual unsafe void Dispose()
        {
            TXML.Document* i = doc;
            if (i != null)
            {
                TXML.Document* document = i;
                // The document's contents are released before its own memory is freed, and the
                // field is cleared so a repeat Dispose does nothing.
                Module1.delete_piece(document);
                Module1.delete_cppmem(document);
                doc = (TXML.Document*)0;
            }
        }

        public unsafe TXML.Node* GetRoot()
        {
            return Module1.GetRoot(doc);
        }
    }
}
