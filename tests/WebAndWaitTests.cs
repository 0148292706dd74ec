using System.Collections;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class WebAndWaitTests
{
    [Fact]
    public void GetHtmlFromUriGivesTheFirst80CharactersOfA2xxAnswerElseEmpty()
    {
        string page = new string('a', 80) + "past the first eighty";
        TcpListener ok = LocalServer.Serve("200 OK", page);
        TcpListener missing = LocalServer.Serve("404 Not Found", page);
        TcpListener closed = LocalServer.Serve("200 OK", page);
        string closedAddress = LocalServer.Address(closed);
        closed.Stop();
        MenuController menu = new GameObject("menu").AddComponent<MenuController>();
        string okAnswer = menu.GetHtmlFromUri(LocalServer.Address(ok));
        string missingAnswer = menu.GetHtmlFromUri(LocalServer.Address(missing));
        string closedAnswer = menu.GetHtmlFromUri(closedAddress);
        Object.Destroy(menu.gameObject);
        ok.Stop();
        missing.Stop();

        Assert.Equal(page.Substring(0, 80), okAnswer);
        Assert.Equal("", missingAnswer);
        Assert.Equal("", closedAnswer);
    }

    [Fact]
    public void WaitForRealSecondsRunsOnRealTimeWhateverTheTimeScale()
    {
        LevelManager host = new GameObject("host").AddComponent<LevelManager>();
        bool realEnded = false;
        bool scaledEnded = false;
        IEnumerator Real()
        {
            yield return host.StartCoroutine(MyCoroutine.WaitForRealSeconds(0.5f));
            realEnded = true;
        }
        IEnumerator Scaled()
        {
            yield return new WaitForSeconds(0.5f);
            scaledEnded = true;
        }
        Time.timeScale = 0;
        try
        {
            host.StartCoroutine(Real());
            host.StartCoroutine(Scaled());
            Frames(20);
            Assert.False(realEnded);
            Frames(20);
            Assert.True(realEnded);
            Assert.False(scaledEnded);
            Assert.False(MyCoroutine.WaitForRealSeconds(0).MoveNext());
        }
        finally
        {
            Time.timeScale = 1;
            Object.Destroy(host.gameObject);
        }
    }

    static void Frames(int count)
    {
        for (int frame = 0; frame < count; frame++)
        {
            Engine.Frame();
        }
    }
}
