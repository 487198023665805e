/*
 * Declares delegate signatures for events of a COM control, keeping their COM types through
 * interop attributes; ComVisible(false) keeps each delegate out of exported type libraries.
 */
using System.Runtime.InteropServices;

namespace Chipmunk.Brainchild
{
    /// <summary>
    /// ComAliasName tags x and y as OLE pixel coordinates while they still marshal as plain int.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DBrainchildEvents_MouseMoveEventHandler(short Button, short Shift, [ComAliasName("stdole.OLE_XPOS_PIXELS")] int x, [ComAliasName("stdole.OLE_YPOS_PIXELS")] int y);

    [ComVisible(false)]
    public delegate void _DBrainchildEvents_MouseUpEventHandler(short Button, short Shift, [ComAliasName("stdole.OLE_XPOS_PIXELS")] int x, [ComAliasName("stdole.OLE_YPOS_PIXELS")] int y);

    [ComVisible(false)]
    public delegate void _DBrainchildEvents_OnCaretPositionEventHandler(int xPos, int yPos);

    /// <summary>
    /// Both strings marshal as BSTRs, and the two icon values are passed by reference.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DBrainchildEvents_OnFilenameChangedEventHandler([MarshalAs(UnmanagedType.BStr)] string pszFilename, [MarshalAs(UnmanagedType.BStr)] string pszFileTypeDesc, ref int hFileTypeIconSmall, ref int hFileTypeIconLarge);

    /// <summary>
    /// Each of the twelve status values arrives as a separate int.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DBrainchildEvents_OnStatusUpdateEventHandler(int AnyText, int CanUndo, int CanRedo, int CanCut, int CanCopy, int CanPaste, int CanDelete, int Modified, int Overwrite, int Readonly, int Bookmarks, int FileMode);
}
