/*
 * Results and layout templates for a message dialog; None, as the first member, is each enum's
 * default value.
 */
namespace TunesCare.Dialogs
{
    public enum MessageDialogResult
    {
        None,
        OK,
        Cancel
    }

    public enum MessageDialogType
    {
        None,
        QuestionWithOKTemplate,
        QuestionWithOKCancelTemplate,
        InformationWithOKTemplate
    }
}
