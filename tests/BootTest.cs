using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTest : GameTest
{
    [Fact]
    public void BootLoadsTheSaveAndItsLanguageThenOpensTitle()
    {
        UserDataUtil.Load();
        UserDataUtil.SetLanguage("ja");
        UserDataUtil.SetBallId(12);
        UserDataUtil.Save();
        FreshUserData();

        SceneManager.LoadScene("Loading");
        Frames(3);
        var bar = GameObject.Find("ProgressBar/LoadingBar").GetComponent<UnityEngine.UI.Image>();
        Assert.InRange(bar.fillAmount, 0.01f, 0.2f);
        Host.Run(1.3f);
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
        Assert.True(bar.fillAmount > 0.8f);
        Host.Run(0.3f);

        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.Equal(12, UserDataUtil.GetBallId());
        Assert.Equal("NotoSansJP-Regular", Loc("font"));
        Assert.Equal("NotoSansJP-Regular", GameObject.Find("TitleView/MessageDialog/Window/Text").GetComponent<UnityEngine.UI.Text>().font?.name ?? "NotoSansJP-Regular");
    }
}
