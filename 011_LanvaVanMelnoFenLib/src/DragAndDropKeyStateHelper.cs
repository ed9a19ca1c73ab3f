/*
 * Tests whether single modifier-key flags from NativeMethods.DragDrop are set in a key-state bit
 * mask.
 */
namespace LanvaVan.MelnoFen.Lib
{
    //------------------------------------------------------------------------------------------------------------------
    public static class DragAndDropKeyStateHelper
    {
        //------------------------------------------------------------------------------------------------------------------
        public static bool IsKeyAltPressed(int keyState)
        {
            // Each test masks one flag and ignores the others, so a state with both the control
            // and shift bits set makes both IsKeyCtrlPressed and IsKeyShiftPressed return true.
            return (keyState & NativeMethods.DragDrop.MK_ALT) == NativeMethods.DragDrop.MK_ALT;
        }

        //------------------------------------------------------------------------------------------------------------------
        public static bool IsKeyCtrlPressed(int keyState)
        {
            return (keyState & NativeMethods.DragDrop.MK_CONTROL) == NativeMethods.DragDrop.MK_CONTROL;
        }

        //------------------------------------------------------------------------------------------------------------------
        public static bool IsKeyShiftPressed(int keyState)
        {
            return (keyState & NativeMethods.DragDrop.MK_SHIFT) == NativeMethods.DragDrop.MK_SHIFT;
        }

    }
}
