/*
 * Checks PRIRIRIOEvaluation.EvalValidate on an unknown key and on a listed key. Also checks that
 * SceneExplorerWindow refuses both Host and Connect when the key is not good or has expired, keeps
 * the key it was given, and opens no listener.
 */
using System;
using SceneExplorer;
using Xunit;

public class EvaluationTests
{
    [Fact]
    public void AnUnknownKeyIsNotGood()
    {
        bool isKeyGood, isExpired;
        int index;
        DateTime evalStart, evalEnd;
        PRIRIRIOEvaluation.EvalValidate("NOT_A_KEY", out isKeyGood, out isExpired, out index, out evalStart, out evalEnd);
        Assert.False(isKeyGood);
        // An unknown key also comes back expired, with evalEnd at MinValue. The window tests
        // isKeyGood first, so it logs "not good" rather than an expiry.
        Assert.True(isExpired);
        Assert.Equal(DateTime.MinValue, evalEnd);
    }

    [Fact]
    public void AListedKeyInAnyCaseIsGoodForItsOwnWeekOnly()
    {
        bool isKeyGood, isExpired;
        int index;
        DateTime evalStart, evalEnd;
        // The lower-case form still matches a listed key. Its window runs seven days from its
        // start, in UTC, and has already passed, so it is good but expired.
        PRIRIRIOEvaluation.EvalValidate("eval_key_placeholder_0003", out isKeyGood, out isExpired, out index, out evalStart, out evalEnd);
        Assert.True(isKeyGood);
        Assert.True(isExpired);
        Assert.Equal(2, index);
        Assert.Equal(new DateTime(2013, 3, 15, 0, 0, 0, DateTimeKind.Utc), evalStart);
        Assert.Equal(new DateTime(2013, 3, 22, 0, 0, 0, DateTimeKind.Utc), evalEnd);
    }

    [Theory]
    [InlineData("", "not good")]
    [InlineData("NOT_A_KEY", "not good")]
    [InlineData("EVAL_KEY_PLACEHOLDER_0001", "expired on")]
    public void TheWindowRefusesToHostOrJoinWithoutAValidKey(string key, string reason)
    {
        int port = Support.FreePort();
        SceneExplorerWindow window = new SceneExplorerWindow();
        window.m_endPoint.Port = port;
        window.EvaluationKey = key;
        using (Log log = new Log())
        {
            Assert.False(window.Host());
            Assert.False(window.Connect());
            Assert.Contains(reason, log.Text);
        }
        Assert.Equal(key, PRIRIRIOEvaluation.EvaluationKey);
        // The port is still free, so the refused Host opened no listener.
        Assert.True(Support.PortIsFree(port));
    }
}
