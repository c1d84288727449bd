/*
 * Tests small engine helpers: map-element pooling, resolution-based pixel scaling, pixel snapping
 * of sprites and UI text, text texture filtering, render-texture snapshots and cleanup, the
 * navigation zone grid, a character mouth and a staggered fade. Components are built with Make or
 * EngineHost.Build, with private fields filled by Set. Messages that only rendering sends are
 * invoked by reflection through SendRenderMessage, and what they produced is read before the next
 * frame.
 */
using System.Reflection;
using DiskCardGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Start
{
    public class UtilTests : EngineTest
    {
        /// <summary>
        /// Calls an engine message that only a renderer sends (OnWillRenderObject, OnGUI), as the
        /// engine does when it draws the object.
        /// </summary>
        private static void SendRenderMessage(object component, string message)
        {
            // The lookup finds the method whether it is public or not. Invoke passes no arguments,
            // so the message must take none; a missing name makes GetMethod return null and the
            // call throw.
            component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(component, null);
        }

        [Fact]
        public void APooledMapElementIsReusedLastInFirstOut()
        {
            GameObject prefab = new GameObject("Tree");
            prefab.AddComponent<MapElement>();
            EngineHost.MakePrefab(prefab);
            MapElement element = prefab.GetComponent<MapElement>();

            MapElement first = element.GetPooledInstance<MapElement>();
            MapElement second = element.GetPooledInstance<MapElement>();
            // Returning first and then second leaves second on top, so the next two requests must
            // give second and then first. Returned elements are inactive, and reissued ones are
            // active again.
            first.ReturnToPool();
            second.ReturnToPool();
            Assert.False(first.gameObject.activeSelf);

            Assert.Same(second, element.GetPooledInstance<MapElement>());
            Assert.Same(first, element.GetPooledInstance<MapElement>());
            Assert.True(first.gameObject.activeSelf);
            // Pooled instances are expected under a root object named after the prefab with "
            // Pool" added.
            Assert.Same(GameObject.Find("Tree Pool").transform, first.transform.parent);
            AssertNoEngineErrors();
        }

        [Fact]
        public void AnElementNoPoolMadeIsDestroyedOnReturn()
        {
            MapElement loose = Make<MapElement>("Rock");

            loose.ReturnToPool();
            // An element built directly rather than from a pool is expected to be destroyed on
            // return. Destruction lands at the end of the frame, so a frame runs first.
            EngineHost.RunFrame();

            // The engine's overloaded == reports a destroyed object as null.
            Assert.True(loose == null);
        }

        [Theory]
        [InlineData(1920, 1080, 540)]
        [InlineData(2560, 1440, 480)]
        [InlineData(1600, 1200, 456)]
        [InlineData(1280, 720, 550)]
        public void TheReferenceHeightIsAnEvenDivisionOfTheScreenBetween450And550(int width, int height, int reference)
        {
            // The finally block puts the screen back to 1920×1080, so later tests do not inherit
            // this row's resolution.
            try
            {
                Screen.SetResolution(width, height, true);
                ReferenceResolutionSetter setter = null;
                EngineHost.Build(() =>
                {
                    GameObject obj = new GameObject("PixelCamera");
                    obj.AddComponent<Camera>();
                    PixelCamera pixelCamera = obj.AddComponent<PixelCamera>();
                    setter = obj.AddComponent<ReferenceResolutionSetter>();
                    Set(setter, "pixelCamera", pixelCamera);
                });
                EngineHost.RunFrame();

                Assert.Equal(reference, setter.GetComponent<PixelCamera>().ReferenceHeight);
                // The orthographic size must equal the reference height divided by 200; for
                // example, 540 gives 2.7.
                Assert.Equal(reference / 200f, setter.GetComponent<Camera>().orthographicSize, 4);
            }
            finally
            {
                Screen.SetResolution(1920, 1080, true);
            }
        }

        [Fact]
        public void ASpriteIsDrawnOnTheHundredPixelGridThenPutBack()
        {
            Camera camera = Make<Camera>("Main Camera", c => c.gameObject.tag = "MainCamera");
            camera.orthographicSize = 5.4f;
            PixelSnapSprite snap = null;
            EngineHost.Build(() =>
            {
                GameObject obj = new GameObject("Sprite");
                obj.AddComponent<SpriteRenderer>().sprite = new Sprite();
                snap = obj.AddComponent<PixelSnapSprite>();
                obj.transform.position = new Vector3(1.2345f, 0.5678f, 3f);
            });
            EngineHost.RunFrame();

            // The snapped position is read straight after the render message. The next frame is
            // expected to restore the original position.
            SendRenderMessage(snap, "OnWillRenderObject");
            Vector3 drawn = snap.transform.position;
            EngineHost.RunFrame();

            // Snapping to a hundredth of a unit rounds x from 1.2345 to 1.23 and y from 0.5678 to
            // 0.57, and leaves z at 3.
            Assert.Equal(1.23f, drawn.x, 4);
            Assert.Equal(0.57f, drawn.y, 4);
            Assert.Equal(3f, drawn.z);
            Assert.Equal(1.2345f, snap.transform.position.x, 4);
        }

        [Fact]
        public void AUITextIsOffsetSoItsParentLandsOnTheGrid()
        {
            GameObject parent = new GameObject("Panel");
            parent.transform.position = new Vector3(1.234f, 2f, 0f);
            PixelSnapText snap = null;
            EngineHost.Build(() =>
            {
                GameObject obj = new GameObject("Label");
                obj.transform.SetParent(parent.transform, false);
                obj.transform.localPosition = new Vector3(5f, 5f, 1f);
                obj.AddComponent<Text>();
                snap = obj.AddComponent<PixelSnapText>();
            });

            // The drawn local position is captured before the frame that puts back (5, 5, 1). x
            // and y are expected at -0.4 and 0, with z kept at 1.
            SendRenderMessage(snap, "OnGUI");
            Vector3 drawn = snap.transform.localPosition;
            EngineHost.RunFrame();

            Assert.Equal(-0.4f, drawn.x, 3);
            Assert.Equal(0f, drawn.y, 3);
            Assert.Equal(1f, drawn.z);
            Assert.Equal(new Vector3(5f, 5f, 1f), snap.transform.localPosition);
        }

        [Fact]
        public void TextTexturesArePointFiltered()
        {
            Texture2D glyphs = new Texture2D(8, 8, TextureFormat.ARGB32, false);
            MeshRenderer renderer = Make<MeshRenderer>("Text", r =>
            {
                r.material = new Material();
                // The texture has no mipmaps and is set as the material's _MainTex. After one
                // frame its filter mode must be Point.
                r.material.SetTexture("_MainTex", glyphs);
                r.gameObject.AddComponent<SetTextFiltermode>();
            });

            EngineHost.RunFrame();

            Assert.Equal(FilterMode.Point, glyphs.filterMode);
        }

        [Fact]
        public void ASnapshotTurnsTheCameraOnForOneFrameAndCopiesItsTexture()
        {
            Texture2D snapshot = null;
            Camera renderCamera = null;
            RenderTextureSnapshotter snapshotter = Make<RenderTextureSnapshotter>("Snapshotter", s =>
            {
                GameObject cameraObject = new GameObject("RenderCamera");
                cameraObject.transform.SetParent(s.transform);
                renderCamera = cameraObject.AddComponent<Camera>();
                cameraObject.SetActive(false);
                Set(s, "renderCamera", renderCamera);
                Set(s, "renderTexture", new RenderTexture(64, 32, 24));
            });

            // The render camera must be on as soon as the call returns, before any frame runs.
            // After one frame the callback holds a 64×32 bilinear copy and the camera is off
            // again.
            snapshotter.GetRenderTextureAsync(t => snapshot = t);
            Assert.True(renderCamera.gameObject.activeSelf);
            EngineHost.RunFrame();

            Assert.Equal(new[] { 64, 32 }, new[] { snapshot.width, snapshot.height });
            Assert.Equal(FilterMode.Bilinear, snapshot.filterMode);
            Assert.False(renderCamera.gameObject.activeSelf);
        }

        [Fact]
        public void DisablingTheCleanerSendsActiveChildCamerasBackToTheScreen()
        {
            RenderTexture target = new RenderTexture(16, 16, 0);
            Camera shown = null;
            Camera hidden = null;
            ClearCameraRenderTextures cleaner = Make<ClearCameraRenderTextures>("Cameras", c =>
            {
                shown = new GameObject("Shown").AddComponent<Camera>();
                hidden = new GameObject("Hidden").AddComponent<Camera>();
                shown.transform.SetParent(c.transform);
                hidden.transform.SetParent(c.transform);
                shown.targetTexture = target;
                hidden.targetTexture = target;
                hidden.gameObject.SetActive(false);
            });

            // Disabling the cleaner must clear only the active child camera's target texture; the
            // inactive camera keeps its texture.
            cleaner.enabled = false;

            Assert.Null(shown.targetTexture);
            Assert.Same(target, hidden.targetTexture);
        }

        [Fact]
        public void TheZoneGridFindsZonesByNameAndItsActiveNeighbours()
        {
            // The grid is indexed [x, y], with smaller y to the north: [1,0] lies north of the
            // hall at [1,1], and [2,1] lies east. West is inactive, south is empty, and north of
            // [1,0] is off the grid, so those three lookups give null.
            NavigationZone[,] zones = new NavigationZone[3, 3];
            zones[1, 1] = new GameObject("Main Hall").AddComponent<NavigationZone>();
            zones[1, 0] = new GameObject("North Room").AddComponent<NavigationZone>();
            zones[2, 1] = new GameObject("East Wing").AddComponent<NavigationZone>();
            zones[0, 1] = new GameObject("West Wing").AddComponent<NavigationZone>();
            zones[0, 1].gameObject.SetActive(false);
            NavigationGrid grid = Make<NavigationGrid>("Grid", g => g.zones = zones);
            Assert.Same(grid, NavigationGrid.instance);

            // The lookup must find "Main Hall" from "mainhall", with a different case and no
            // space.
            NavigationZone hall = grid.GetZoneByName("mainhall");

            Assert.Same(zones[1, 1], hall);
            Assert.Same(zones[1, 0], grid.GetZoneInDirection(LookDirection.North, hall));
            Assert.Same(zones[2, 1], grid.GetZoneInDirection(LookDirection.East, hall));
            Assert.Null(grid.GetZoneInDirection(LookDirection.West, hall));
            Assert.Null(grid.GetZoneInDirection(LookDirection.South, hall));
            Assert.Null(grid.GetZoneInDirection(LookDirection.North, zones[1, 0]));
            // Adjacent zones leave out the inactive and empty cells and come back north first,
            // then east.
            Assert.Equal(new[] { zones[1, 0], zones[2, 1] }, grid.GetAdjacentZones(1, 1));
        }

        [Fact]
        public void TheMouthTogglesBetweenItsSprites()
        {
            Sprite open = new Sprite();
            Sprite closed = new Sprite();
            CharacterMouth mouth = Make<CharacterMouth>("Mouth", m => m.gameObject.AddComponent<SpriteRenderer>());
            mouth.MouthOpenSprite = open;
            mouth.MouthClosedSprite = closed;

            // The first toggle must show the open sprite and the second the closed one.
            mouth.ToggleMouthOpen();
            Assert.Same(open, mouth.GetComponent<SpriteRenderer>().sprite);
            mouth.ToggleMouthOpen();

            Assert.Same(closed, mouth.GetComponent<SpriteRenderer>().sprite);
        }

        [Theory]
        [InlineData(1f, "fade_out")]
        [InlineData(0f, "fade_in")]
        public void TheStaggeredFadePlaysOutForAnyIntensity(float intensity, string state)
        {
            StaggeredFadeEffect fade = Make<StaggeredFadeEffect>("Fade", f => f.gameObject.AddComponent<Animator>());

            // Intensity 1 is expected to play fade_out, and intensity 0 fade_in.
            fade.SetIntensity(intensity, 0f);

            Assert.Equal(state, fade.GetComponent<Animator>().CurrentStateName);
        }
    }
}
