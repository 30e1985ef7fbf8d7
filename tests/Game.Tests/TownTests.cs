using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The town from the Host's start: a logged-in player taps the town's tab at the bottom; then the
// buildings, the coffee bar and the coin fountain, the town missions and the citizens.
public class TownTests : IDisposable
{
	readonly GameHost host = new GameHost();
	readonly string data = Path.Combine(Path.GetTempPath(), "town-tests-" + Path.GetRandomFileName());

	public void Dispose()
	{
		host.Stop();
		Directory.Delete(data, true);
	}

	// Logs in and taps the town's tab; waits until the town is set up and waiting for taps.
	internal static TownManager EnterTown(GameHost host, string data, string server = null)
	{
		host.Start(data, server);
		Play.LogIn(host);
		host.Execute("call UI_Menu(Clone) OnButton \"Button (btn_bottom_simcity)\"");
		for (int i = 0; i < 30 && !(Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.State.CurrentState is TownStateIdle); i++)
			host.Execute("wait 1");
		return Singleton<TownManager>.I;
	}

	TownManager EnterTown(string server = null)
	{
		return EnterTown(host, data, server);
	}

	// A touch on the screen where the building stands (the middle of its footprint).
	internal static void Touch(GameHost host, Building building)
	{
		Vector3 p = CameraManager.I.root3D.WorldToScreenPoint(building.transform.position + new Vector3(building.GridX, 0f, building.GridZ));
		host.Execute(string.Format(CultureInfo.InvariantCulture, "touch {0} {1}", p.x, p.y));
	}

	// A drag on the ground from one field point to another.
	void Drag(Vector3 from, Vector3 to)
	{
		Vector3 a = CameraManager.I.root3D.WorldToScreenPoint(from), b = CameraManager.I.root3D.WorldToScreenPoint(to);
		host.Execute(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", a.x, a.y, b.x, b.y));
	}

	internal static Building Find(TownManager town, int ubId)
	{
		return town.Buildings.FirstOrDefault(b => b.Info != null && b.Info.ubId == ubId);
	}

	static string Label(string path)
	{
		return GameHost.FindObject(path).GetComponent<UILabel>().text;
	}

	static PlayerModel.Param Player { get { return Singleton<GlobalDataManager>.I.m_Player; } }

	string Server()
	{
		return TestServer.Copy(Path.Combine(data, "server"));
	}

	[Fact]
	public void EnteringTheTownPlacesItsBuildingsAndShowsTheMoney()
	{
		TownManager town = EnterTown();

		Assert.NotNull(GameHost.FindObject("TownManager(Clone)/mdl_obj_9000_ship(Clone)"));
		Assert.NotNull(GameHost.FindObject("TownManager(Clone)/field_chips_40x41_1(Clone)"));
		Assert.Equal(9, town.Buildings.Count);
		Building mine = Find(town, 102);
		Assert.Equal("bld_00001810(Clone)", mine.ModelObject.name);
		Assert.Equal(Building.GetFieldPosition(2, 2), mine.transform.position);
		Assert.Equal("bld_00001820(Clone)", Find(town, 109).ModelObject.name);
		Assert.IsType<BuildingStateConstruction>(Find(town, 109).StateContext.CurrentState);
		Assert.Same(Find(town, 101), town.CityBases);
		Assert.Equal("10,000", Label("UI_Menu(Clone)/m_TopMenu/m_LabelGold"));
		Assert.Equal("5,000", Label("UI_Menu(Clone)/m_TopMenu/m_LabelSoul"));
		Assert.Equal("100", Label("UI_Menu(Clone)/m_TopMenu/m_LabelCrystal"));
		Assert.Equal("1/2", Label("UI_TownPanel(Clone)/UI_CarpenterMenu/numLabel"));
	}

	[Fact]
	public void TappingABuildingShowsItsInfoAndItsIconCollectsTheGold()
	{
		TownManager town = EnterTown();

		Touch(host, Find(town, 108));
		Assert.Equal("Flower Bed", Label("UI_TownPanel(Clone)/BuildingMenu/buildingNameLabel"));
		host.Execute("call UI_TownPanel(Clone)/BuildingMenu OnClickInfo");
		Assert.Equal("Brightens the street.", Label("UI_TownPanel(Clone)/BuildingInfo/detailLabel"));

		host.Execute("call FieldPanel/UI_ProductionValueIcon(Clone) OnButton");
		host.Execute("wait 2");
		Assert.Equal("10,500", Label("UI_Menu(Clone)/m_TopMenu/m_LabelGold"));
		Assert.Equal(0, Find(town, 102).ProductionValue);
	}
}
