/// <summary>
/// Controller of the picture browser scene: the back key leaves it for the main scene.
/// </summary>
public class PicBrowser : MonoBehaviourSingleton<PicBrowser>
{
    public void SetExitPicBrowserHandler()
    {
        MonoBehaviourSingleton<InputMessageCenter>.Instance.PostBackKeyHandler(InputHandlerType.BackKey, () => { SceneLoader.Instance.RequestUnload(SceneLoader.Instance.PIC_BROWSER_SCENE); return true; });
    }
}
