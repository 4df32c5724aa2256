namespace MapEditor2
{
    using System.Drawing;
    using System.Windows.Forms;

    internal partial class ParamEditorInfo
    {
        private static ImageList categoryIcons;
        private static int defImageIndex;
        private unsafe static Native.sp* categories;

        /// <summary>
        /// A category that is not found falls back to defImageIndex, so categoryIcons must hold an
        /// image at that index.
        /// </summary>
        public unsafe static Image GetCategoryIcon(NativeString* uiCategory)
        {
            int index;
            CategoryInfo* infoPtr = FindCategory(uiCategory);
            if (infoPtr != null)
            {
                index = infoPtr->imageIndex;
            }
            else
            {
                index = defImageIndex;
            }
            return categoryIcons.Images[index];
        }

        /// <summary>
        /// Uses the same fallback as GetCategoryIcon, for callers that index into categoryIcons
        /// themselves.
        /// </summary>
        public unsafe static int GetCategoryIconId(NativeString* uiCategory)
        {
            CategoryInfo* infoPtr = FindCategory(uiCategory);
            if (infoPtr != null)
            {
                return infoPtr->imageIndex;
            }
            return defImageIndex;
        }

        /// <summary>
        /// An unknown category gets Module1.GET_EMPTY_STRING() instead of a null pointer, so a
        /// managed string is always returned.
        /// </summary>
        public unsafe static string GetCategoryText(NativeString* uiCategory)
        {
            NativeString* text;
            CategoryInfo* infoPtr = FindCategory(uiCategory);
            if (infoPtr != null)
            {
                text = &infoPtr->text;
            }
            else
            {
                text = Module1.GET_EMPTY_STRING();
            }
            return new string(Module1.fhl(text));
        }

        public ParamEditorInfo()
        {
        }

        unsafe static ParamEditorInfo()
        {
            // The category table starts as a null pointer.
            categories = null;
        }
    }
}
