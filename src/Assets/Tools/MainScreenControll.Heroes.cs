using UnityEngine;

public partial class MainScreenControll
{
    /// <summary>Shows or takes away the loading cover while a request of the main screen's windows is on the way.</summary>
    public void LoadingView(bool show)
    {
        if (show)
            NowLoading.CreateNowLoading(10.0f, this);
        else
            NowLoading.DestroyNowLoading();
    }
}
