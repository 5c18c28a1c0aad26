/*
 * Lists three results a registration dialog can return: free trial, register or OK.
 */
namespace TunesCare.Dialog
{
    public enum RegisterDialogResult
    {
        RegisterDialogResult_FreeTrial,
        RegisterDialogResult_Register,
        RegisterDialogResult_OK
    }
}
