/*
 * Tests two behaviours against a built menu scene: GetHtmlFromUri returns the first 80 characters
 * of a 2xx answer, and empty text for an error status or a stopped listener; and
 * MyCoroutine.WaitForRealSeconds still finishes while Time.timeScale is zero, which WaitForSeconds
 * does not.
 */
using System.Collections;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class WebAndWaitTests
{
    [Fact]
    public void GetHtmlFromUriGivesTheFirst80CharactersOfA2xxAnswerElseEmpty()
    {
        MenuController menu = Program.BuildMenuScene();
        string page = new string('a', 80) + "past the first eighty";
        TcpListener ok = LocalServer.Serve("200 OK", page);
        TcpListener missing = LocalServer.Serve("404 Not Found", page);
        TcpListener closed = LocalServer.Serve("200 OK", page);
        // Stopping it right away leaves an address with nothing listening.
        closed.Stop();
        try
        {
            Assert.Equal(page.Substring(0, 80), menu.GetHtmlFromUri(LocalServer.Address(ok)));
            Assert.Equal("", menu.GetHtmlFromUri(LocalServer.Address(missing)));
            Assert.Equal("", menu.GetHtmlFromUri(LocalServer.Address(closed)));
        }
        finally
        {
            ok.Stop();
            missing.Stop();
        }
    }

    [Fact]
    public void WaitForRealSecondsRunsOnRealTimeWhateverTheTimeScale()
    {
        MenuController host = Program.BuildMenuScene();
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
        // A zero time scale freezes scaled time, so only the real-time wait can advance.
        Time.timeScale = 0;
        try
        {
            host.StartCoroutine(Real());
            host.StartCoroutine(Scaled());
            Program.Frames(20);
            // The first batch of frames must not yet cover the half-second; the second must.
            Assert.False(realEnded);
            Program.Frames(20);
            Assert.True(realEnded);
            Assert.False(scaledEnded);
            // A zero-second wait yields nothing and ends on its first step.
            Assert.False(MyCoroutine.WaitForRealSeconds(0).MoveNext());
        }
        finally
        {
            // Restored here so later tests do not run with frozen time.
            Time.timeScale = 1;
        }
    }
}
