/// <summary>
/// Views implementing this get the back button (Escape, the Android back key) from BaseView.Update.
/// </summary>
public interface IBackButtonResponder
{
    void BackButtonClicked();
}
