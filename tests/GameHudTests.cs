/*
 * Checks the HUD through what GUI drew in the last frame: H hides and restores the text rows,
 * setting the private showFps flag adds a frame-rate row, and panel width and font size follow
 * Screen.height.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public sealed class GameHudTests
{
    private static string[] Texts => GUI.Drawn.Select(drawn => drawn.text).Where(text => text != null).ToArray();

    [Fact]
    public void HTogglesTheHintsAndShowFpsAddsARow()
    {
        Game.Start();
        Game.Run("1");
        Assert.Equal(10, Texts.Length);
        Assert.Contains("WASD", Texts);

        Game.Run("1:H");
        Assert.Empty(GUI.Drawn);
        // The empty frame first releases H, since GetKeyDown needs the key unheld the frame
        // before; two H frames in a row would toggle only once.
        Game.Run("1", "1:H");
        Assert.Equal(10, Texts.Length);

        typeof(GameHUD).GetField("showFps", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Game.Find<GameHUD>(), true);
        Game.Run("60");
        Assert.Equal("60 FPS", Texts.Last());
    }

    [Fact]
    public void ThePanelScalesWithScreenHeightWithinItsLimits()
    {
        Game.Start();
        Screen.height = 600;
        Game.Run("1");
        Assert.Equal(326f * 0.8f, GUI.Drawn[0].position.width, 3);
        Assert.Equal(14, GUI.Drawn.First(drawn => drawn.text != null).style.fontSize);

        Screen.height = 1080;
        Game.Run("1");
        Assert.Equal(326f * 1.2f, GUI.Drawn[0].position.width, 3);
        Assert.Equal(22, GUI.Drawn.First(drawn => drawn.text != null).style.fontSize);
    }
}
