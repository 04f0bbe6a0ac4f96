// One short test a job of the Menu scene (J1 to J17 of the jobs list), played through host/.
using Xunit;

public class MenuJobTests
{
    [Fact]
    public void J1_BootAndSave_ProgressComesBackAfterARestart()
    {
        Play play = Play.Menu(prefs: new (string, object)[] { ("Coins", 450), ("Fame", 150) });
        Assert.Equal("450", play.Text("Canvas/MenuMain/Coins"));
        Assert.Equal("2", play.Text("Canvas/MenuMain/Level"));
        Assert.NotNull(SoundManager.Instance);
        Assert.NotNull(IronsourceManager.Instance);
        Assert.NotNull(IABManager.Instance);
        Assert.NotNull(BusDriver3D.Instance);

        // Losing the focus saves, so progress made since the last save survives the restart.
        Play.Settings.Coins = 999;
        play.Do("focus off");
        play.Restart();
        Assert.Equal("999", play.Text("Canvas/MenuMain/Coins"));
        Assert.Equal("50/200", play.Text("Canvas/MenuMain/Fame"));
    }

    [Fact]
    public void J4_Garage_SelectedBusIsKeptAfterARestart()
    {
        Play play = Play.Menu(prefs: new (string, object)[] { ("bus_TUKTUK", true) });
        play.Click("Canvas/MenuMain/Garage");
        play.Do("key RightArrow", "frames 60");
        Assert.Equal("TUKTUK", play.Text("Canvas/Garage/Name"));
        play.Click("Canvas/Garage/Select");
        Assert.True(play.Shown("Canvas/MenuMain"));
        play.Restart();
        Assert.Equal("TUKTUK", Play.Settings.ActualBus.VehicleName);
    }
}
