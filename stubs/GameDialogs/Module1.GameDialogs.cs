// Stands in for the game's GameDialogs library functions the editor calls from Module1: the Dialog
// destructor (DestroyDialog), list creation and the dialogs as XML text (clipboard, map file).
using System.Xml;
using GameDialogs;

internal sealed partial class Module1
{
	/// <summary>Dialog destructor: the name, the slots and the messages; the 60 bytes themselves stay.</summary>
	internal static unsafe void DestroyDialog(Dialog* dialog)
	{
		ReleaseDialogSlots((std.DialogSlotVector*)((byte*)dialog + 28));
		ReleaseDialogMessages((std.DialogMessageVector*)((byte*)dialog + 44));
		DestroyString(&dialog->nameID);
	}

	/// <summary>Builds an empty list in raw memory of 16 bytes (e.g. inside the document).</summary>
	internal static unsafe DialogsList* DialogsList_construct(DialogsList* list)
	{
		*list = default(DialogsList);
		return list;
	}

	static unsafe XmlElement DialogToXml(Dialog* d, XmlDocument x)
	{
		XmlElement e = x.CreateElement("Dialog");
		e.SetAttribute("name", ToStringFromEntry(&d->nameID));
		for (int i = 0; i < d->SlotCount; i++)
		{
			XmlElement s = x.CreateElement("Slot");
			s.SetAttribute("name", ToStringFromEntry(&d->Slot(i)->name));
			s.SetAttribute("unit", ToStringFromEntry(&d->Slot(i)->unitName));
			e.AppendChild(s);
		}
		for (int i = 0; i < d->MessageCount; i++)
		{
			XmlElement m = x.CreateElement("Message");
			m.SetAttribute("slot", IStr(d->Message(i)->slot));
			m.SetAttribute("text", ToStringFromEntry(&d->Message(i)->text));
			e.AppendChild(m);
		}
		return e;
	}

	static unsafe void DialogFromXml(Dialog* d, XmlElement e)
	{
		XSet(&d->nameID, e, "name");
		foreach (XmlNode c in e.ChildNodes)
		{
			XmlElement ce = c as XmlElement;
			if (ce == null) continue;
			if (ce.Name == "Slot")
			{
				DialogSlot* s = d->AddSlot();
				XSet(&s->name, ce, "name");
				XSet(&s->unitName, ce, "unit");
			}
			else if (ce.Name == "Message")
			{
				DialogMessage* m = d->AddMessage();
				m->slot = XInt(ce, "slot");
				XSet(&m->text, ce, "text");
			}
		}
	}

	/// <summary>One dialog as XML text, for the clipboard.</summary>
	internal static unsafe string Dialog_toText(Dialog* d)
	{
		XmlDocument x = new XmlDocument();
		x.AppendChild(DialogToXml(d, x));
		return XmlText(x);
	}

	/// <summary>Inserts at pos the dialog in text (from Dialog_toText); null when text holds none.</summary>
	internal static unsafe Dialog* Dialog_fromText(DialogsList* list, string text, int pos)
	{
		XmlElement e = XmlRoot(text);
		if (e == null || e.Name != "Dialog") return null;
		Dialog* d = list->Insert(pos, null);
		DialogFromXml(d, e);
		return d;
	}

	/// <summary>All dialogs as XML text, for the map file.</summary>
	internal static unsafe string DialogsList_toText(DialogsList* list)
	{
		XmlDocument x = new XmlDocument();
		XmlElement root = x.CreateElement("Dialogs");
		x.AppendChild(root);
		for (int i = 0; i < list->count; i++) root.AppendChild(DialogToXml(list->dialogs + i, x));
		return XmlText(x);
	}

	/// <summary>Replaces the dialogs with those in text from DialogsList_toText; false (list emptied) when it is not such text.</summary>
	internal static unsafe bool DialogsList_fromText(DialogsList* list, string text)
	{
		list->Clear();
		XmlElement e = XmlRoot(text);
		if (e == null || e.Name != "Dialogs") return false;
		foreach (XmlNode c in e.ChildNodes)
			if (c is XmlElement ce && ce.Name == "Dialog") DialogFromXml(list->Insert(list->count, null), ce);
		return true;
	}
}
