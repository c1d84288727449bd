using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using Tests.Run;
using UnityEngine;
using Xunit;

namespace Tests.Explore
{
    public class WalkTests : RunTest
    {
        [Fact]
        public void LookingDownFromTheMapStandsThePlayerUpAndTheKeysTurnAndWalk()
        {
            Cabin c = Cabin.Build().EnterFirstPerson();
            Assert.True(c.Player.enabled);
            Assert.Equal(new Vector3(0f, 9.5f, 0f), c.Player.transform.position);

            Cabin.Press(KeyCode.RightArrow);
            Assert.Equal(LookDirection.East, c.Player.LookDirection);
            Assert.Equal(90f, c.Player.transform.eulerAngles.y, 1);
            Cabin.Press(KeyCode.UpArrow);
            Assert.Equal(c.Hall, c.Player.CurrentZone);
            Cabin.Press(KeyCode.A);
            Assert.Equal(c.Corner, c.Player.CurrentZone);
            Assert.Equal(new Vector3(10f, 9.5f, 10f), c.Player.transform.position);
            AssertNoEngineErrors();
        }

        [Fact]
        public void RoomsFlickerOnAsTheyAreEnteredAndZoneObjectsAndEventsFollowThePlayer()
        {
            GameObject seatLamp = null, hallLamp = null, hallCurtain = null, cornerRug = null;
            Cabin c = Cabin.Build(b =>
            {
                seatLamp = Cabin.Obj("SeatLamp");
                hallLamp = Cabin.Obj("HallLamp");
                hallCurtain = Cabin.Obj("HallCurtain");
                cornerRug = Cabin.Obj("CornerRug");
                NavigationRoom3D seatRoom = b.Seat.gameObject.AddComponent<NavigationRoom3D>();
                seatRoom.zones = new List<NavigationZone3D> { b.Seat };
                Set(seatRoom, "initialRoom", true);
                Set(seatRoom, "objectsActive", new List<GameObject> { seatLamp });
                NavigationRoom3D hallRoom = b.Hall.gameObject.AddComponent<NavigationRoom3D>();
                hallRoom.zones = new List<NavigationZone3D> { b.Hall, b.Corner };
                Set(hallRoom, "objectsActive", new List<GameObject> { hallLamp });
                Set(hallRoom, "objectsInactive", new List<GameObject> { hallCurtain });
                Set(Cabin.Add<SetActiveInNavZones>("Rug", b.Corner), "activeObject", cornerRug);
                Set(b.Corner.GetComponentInChildren<SetActiveInNavZones>(), "navigationZones", new List<NavigationZone> { b.Corner });
                b.Corner.events.Add(new NavigationEvent { triggerOnEnter = true, forceLookInDirection = true, direction = LookDirection.West, eventToTrigger = () => { } });
            }).EnterFirstPerson();
            Assert.Equal("TFTF", string.Concat(new[] { seatLamp, hallLamp, hallCurtain, cornerRug }.Select(o => o.activeSelf ? "T" : "F")));

            Cabin.Press(KeyCode.D);
            Assert.True(hallLamp.activeSelf != hallCurtain.activeSelf);
            EngineHost.RunSeconds(1f);
            Assert.True(!seatLamp.activeSelf && hallLamp.activeSelf && !hallCurtain.activeSelf);
            Cabin.Press(KeyCode.W);
            Assert.Equal(LookDirection.West, c.Player.LookDirection);
            Assert.True(cornerRug.activeSelf && hallLamp.activeSelf);
            Cabin.Press(KeyCode.A);
            Assert.False(cornerRug.activeSelf);
            AssertNoEngineErrors();
        }

        [Fact]
        public void ZoomingTakesTheCameraToTheMarkerAndALookKeyLeavesAndTurns()
        {
            ZoomInteractable zoom = null;
            MainInputInteractable drawer = null;
            Cabin c = Cabin.Build(b =>
            {
                zoom = Cabin.Add<ZoomInteractable>("Desk", b.Seat);
                Set(zoom, "cameraPosMarker", Cabin.Obj("Marker", zoom.transform).transform);
                zoom.transform.position = new Vector3(3f, 4f, 5f);
                drawer = Cabin.Add<MainInputInteractable>("Drawer", b.Seat, parent: zoom.transform);
                Set(zoom, "enableWhenZoomed", new List<MainInputInteractable> { drawer });
            }).EnterFirstPerson();
            drawer.SetEnabled(false);

            Assert.Equal(CursorType.Zoom, Cabin.Hover(zoom));
            Cabin.Click(zoom);
            EngineHost.RunSeconds(0.3f);
            Assert.True(zoom.Zoomed && c.Player.MoveLocked && c.Player.LookLocked && drawer.Enabled && !zoom.Enabled);
            Assert.Equal(new Vector3(3f, 4f, 5f), ViewManager.Instance.CameraParent.position);

            Cabin.Press(KeyCode.LeftArrow);
            Assert.False(zoom.Zoomed || c.Player.MoveLocked || c.Player.LookLocked || drawer.Enabled);
            Assert.Equal(LookDirection.West, c.Player.LookDirection);
            Assert.Equal(ViewManager.GetViewInfo(View.FirstPerson).camPosition, ViewManager.Instance.CameraParent.localPosition);
            AssertNoEngineErrors();
        }
    }
}
