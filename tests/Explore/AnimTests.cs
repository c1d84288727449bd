using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Explore
{
    public class AnimTests : EngineTest
    {
        [Fact]
        public void AFirstPersonAnimationRidesOnThePixelCameraPassesItsKeyframesOnAndGoesAfterFiveSeconds()
        {
            CameraEffects shaker = Make<CameraEffects>("CameraEffects");
            FirstPersonAnimationController player = Make<FirstPersonAnimationController>("Player", p => Set(p, "pixelCamera", Cabin.Child<Camera>("PixelCamera", p)));
            GameObject prefab = Cabin.Obj("Stab");
            prefab.AddComponent<FirstPersonAnimatorObject>();
            Resources.Register("Prefabs/FirstPersonAnimations/Stab", EngineHost.MakePrefab(prefab));
            List<int> keyframes = new List<int>();

            GameObject stab = player.PlayOneShotAnimation("Stab", keyframes.Add);
            Assert.Equal(player.transform.Find("PixelCamera"), stab.transform.parent);
            typeof(FirstPersonAnimatorObject).GetMethod("OnCallbackKeyframe", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(stab.GetComponent<FirstPersonAnimatorObject>(), new object[] { 2 });
            Assert.Equal(new[] { 2 }, keyframes);
            stab.AddComponent<FirstPersonKeyframeEvents>().HeavyCameraShake();
            EngineHost.RunSeconds(0.1f);
            Assert.NotEqual(Vector3.zero, shaker.transform.localPosition);
            EngineHost.RunSeconds(4.95f);
            Assert.True(stab == null);
            Assert.Equal(Vector3.zero, shaker.transform.localPosition);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheCannonsGlitchAwayAQuarterSecondApart()
        {
            List<Transform> cannons = new List<Transform>();
            CannonTableEffects table = Make<CannonTableEffects>("Table", t =>
            {
                for (int i = 0; i < 3; i++)
                {
                    cannons.Add(Cabin.Child<MeshRenderer>("Cannon" + i, t).transform);
                }
                Set(t, "cannonParents", cannons);
            });
            table.StartCoroutine(table.GlitchOutCannons());
            EngineHost.RunSeconds(0.3f);
            Assert.Equal(new[] { false, true, true }, cannons.ConvertAll(c => c.gameObject.activeSelf));
            EngineHost.RunSeconds(0.5f);
            Assert.DoesNotContain(true, cannons.ConvertAll(c => c.gameObject.activeSelf));
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheFileBrowserStepsThroughItsFoldersToTheYesButton()
        {
            FileBrowserDeletionAnimation browser = Make<FileBrowserDeletionAnimation>("FileBrowser", b =>
            {
                Set(b, "browserAnim", b.gameObject.AddComponent<Animator>());
                foreach (string part in new[] { "folder1", "folder2", "folder3", "selectedFolderHighlight", "deletionPanel", "yesButtonHighlight" })
                {
                    GameObject obj = Cabin.Obj(part, b.transform);
                    obj.SetActive(false);
                    Set(b, part, obj);
                }
            });
            List<GameObject> folders = new[] { "folder1", "folder2", "folder3" }.Select(f => Get<GameObject>(browser, f)).ToList();
            bool done = false;
            browser.StartCoroutine(Run());
            Assert.Equal(new[] { false, false, true }, folders.ConvertAll(f => f.activeSelf));
            EngineHost.RunSeconds(2f);
            Assert.Equal(new[] { false, true, false }, folders.ConvertAll(f => f.activeSelf));
            Assert.Equal("bounce_up", Get<Animator>(browser, "browserAnim").CurrentStateName);
            EngineHost.RunSeconds(3f);
            Assert.True(folders[0].activeSelf && Get<GameObject>(browser, "deletionPanel").activeSelf && !Get<GameObject>(browser, "yesButtonHighlight").activeSelf);
            EngineHost.RunSeconds(1.5f);
            Assert.True(done && Get<GameObject>(browser, "yesButtonHighlight").activeSelf);
            AssertNoEngineErrors();

            System.Collections.IEnumerator Run()
            {
                yield return browser.AnimationSequence();
                done = true;
            }
        }
    }
}
