/*
 * Exercises Module1's native memory and string routines from managed code. It covers allocation
 * from an arena whose addresses stay below 2 GB with reuse of freed blocks, a string whose inline
 * buffer sits at offset 4 and grows to the heap, a vector of such strings that holds its own
 * copies, and an overlapping memmove_s. All objects are built in blocks taken from Module1.@new.
 */
using Xunit;
using S = std.NativeString;

// Operator new/delete (the arena below 2 GB) and the 32-bit std::string / vector<string> in Module1.
public unsafe class NativeTests
{
    /// <summary>
    /// Reads a native string through its C pointer into a managed string.
    /// </summary>
    static string Str(S* s) => new string(Module1.GetCString(s));

    [Fact]
    public void New_AddressesBelow2GB_FreedBlocksReused()
    {
        byte* a = (byte*)Module1.@new(20), big = (byte*)Module1.@new(100000);
        // The large block is checked at its end, address plus 100000, so the whole block lies
        // below 0x80000000.
        Assert.True((ulong)big + 100000 < 0x80000000UL && (ulong)a < 0x80000000UL);
        a[0] = 7;
        Module1.delete(a);
        // 17 and 20 bytes share a size class, so the freed block comes back; 40 does not.
        Assert.True(a == Module1.@new(17));   // same size class: the freed block again, zeroed
        Assert.Equal(0, a[0]);
        Assert.True(a != Module1.@new(40));   // another size class: not that block
        Module1.delete(big);
        // The freed 100000-byte block is handed out again for a 70000-byte request.
        Assert.True(big == Module1.@new(70000));
    }

    [Fact]
    public void String_ConstructAssignCompareGrowCopyDestroy()
    {
        // 28 bytes hold one string, whose inline buffer starts at offset 4, as the assertion below
        // shows.
        S* a = Module1.ConstructString((S*)Module1.@new(28));
        Assert.Equal("", Str(a));
        Module1.AssignString(a, "short");
        Assert.True(Module1.GetCString(a) == (sbyte*)a + 4);              // inline buffer
        // 26 characters do not fit the inline buffer together with the terminator, so the text
        // moves to a heap block, which is also below 2 GB.
        Module1.AssignString(a, "a text longer than fifteen");       // grows to the heap
        Assert.True(Module1.GetCString(a) != (sbyte*)a + 4);
        Assert.True((ulong)Module1.GetCString(a) < 0x80000000UL);
        Assert.Equal("a text longer than fifteen", Str(a));
        // The length is the character count without the terminator.
        Assert.Equal(26u, Module1.GetStringLength(a));

        S* z = (S*)Module1.@new(28);                                 // zeroed, never constructed
        Module1.AssignString(z, a);
        Assert.Equal(Str(a), Str(z));
        Assert.True(Module1.GetCString(z) != Module1.GetCString(a));               // own buffer
        Assert.True(Module1.AreStringsEqual(a, z));
        Module1.AssignString(z, "a text longer than fifteeN");
        Assert.False(Module1.AreStringsEqual(a, z));
        Module1.AssignString(z, "a text");
        // Equality compares whole strings, so a differing last character and a mere prefix both
        // compare unequal.
        Assert.False(Module1.AreStringsEqual(a, z));                  // prefix only

        S* c = Module1.ConstructString((S*)Module1.@new(28), a);                 // copy construct
        Module1.DestroyString(a);                                              // destroy: empty again, copy keeps its text
        Assert.Equal("", Str(a));
        Assert.Equal("a text longer than fifteen", Str(c));
        Module1.AssignString(c, c);                                           // self-assign keeps it
        Assert.Equal("a text longer than fifteen", Str(c));
    }

    [Fact]
    public void StringVector_PushCopyErase()
    {
        // 16 bytes from @new are used as an empty vector without a constructor call.
        var v = (std.StringVector*)Module1.@new(16);
        S* s = Module1.NewNativeString("");
        string[] items = { "one", "a string of the heap kind", "three", "four", "five, also longer than 15" };
        foreach (var t in items) { Module1.AssignString(s, t); Module1.StringVector_push_back(v, s); }
        Module1.AssignString(s, "changed");                          // the vector holds copies
        Assert.Equal(items, Strings(v));

        var c = (std.StringVector*)Module1.@new(16);
        Module1.CopyConstructStringVector(c, v);
        Assert.True(Module1.GetCString(c->_First + 1) != Module1.GetCString(v->_First + 1));   // own heap buffers
        // Erasing index 1 and then index 0 drops 'one' and the long second item, leaving the last
        // three in order.
        Module1.StringVector_erase(v, 1);
        Module1.StringVector_erase(v, 0);
        Assert.Equal(new[] { "three", "four", "five, also longer than 15" }, Strings(v));
        Assert.Equal(items, Strings(c));

        // Assigning replaces the copy's five items with v's remaining three.
        Module1.AssignStringVector(c, v);
        Assert.Equal(Strings(v), Strings(c));
    }

    [Fact]
    public void MemmoveS_OverlappingUp_MovesWhole()
    {
        byte* b = (byte*)Module1.@new(28);                          // six ints one place up, as a vector insert does
        for (int i = 0; i < 24; i++) b[i] = (byte)(i + 1);
        // Copies 24 bytes from b to b + 4 with a destination size of 24; the ranges overlap by 20
        // bytes, so a forward byte copy would overwrite source bytes before reading them. A return
        // of 0 means success.
        Assert.Equal(0, Module1.memmove_s(b + 4, 24, b, 24));
        for (int i = 0; i < 24; i++) Assert.Equal(i + 1, b[i + 4]);
    }

    static string[] Strings(std.StringVector* v)
    {
        var r = new string[v->size()];
        for (int i = 0; i < r.Length; i++) r[i] = Str(v->_First + i);
        return r;
    }
}
