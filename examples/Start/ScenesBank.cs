using System;
using System.Reflection;
using Branevia.Pepe.Business.Gameplay.HomeScreen;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Alliance;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Bank;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Battle;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Data;
using Branevia.Pepe.Business.Gameplay.HomeScreen.EventCampaign;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Gacha;
using Branevia.Pepe.Business.Gameplay.HomeScreen.MarvinInvasion;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Prototype;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Shop;
using Branevia.Pepe.Business.Gameplay.HomeScreen.VideoAds;
using UnityEngine;
using UnityEngine.Events;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>The hub's slots: the item of the home screen each one stands for, and its slot.</summary>
        private static readonly Tuple<EHomeScreenItemType, Type>[] HubSlots =
        {
            Tuple.Create(EHomeScreenItemType.Alliance, typeof(HomeScreenAllianceSlot)),
            Tuple.Create(EHomeScreenItemType.Battle, typeof(HomeScreenBattleSlot)),
            Tuple.Create(EHomeScreenItemType.Bank, typeof(HomeScreenBankSlot)),
            Tuple.Create(EHomeScreenItemType.EventCarousel, typeof(HomeScreenEventCarouselSlot)),
            Tuple.Create(EHomeScreenItemType.MarvinInvasion, typeof(HomeScreenMarvinInvasionSlot)),
            Tuple.Create(EHomeScreenItemType.Store, typeof(HomeScreenShopSlot)),
            Tuple.Create(EHomeScreenItemType.Wheel, typeof(HomeScreenGachaSlot)),
            Tuple.Create(EHomeScreenItemType.VideoAds, typeof(HomeScreenVideoAdsSlot)),
            Tuple.Create(EHomeScreenItemType.EventCampaign, typeof(HomeScreenEventCampaignSlot))
        };

        /// <summary>
        /// The home screen's hub: a slot for each of its items, standing where the item's model goes once the
        /// preloader has it (its HomeScreenItemLoader, with the ghost shown until then and the collider that a tap
        /// hits), and the input that pans the hub's camera between its ends and taps the slots.
        /// </summary>
        private static void HomeScreenHub(SceneContent scene, GameObject camera)
        {
            GameObject hub = scene.Root("Hub");
            foreach (Tuple<EHomeScreenItemType, Type> item in HubSlots)
            {
                GameObject slot = scene.Child(hub, item.Item1 + "Slot", typeof(BoxCollider), item.Item2, typeof(HomeScreenItemLoader));
                var loader = slot.GetComponent<HomeScreenItemLoader>();
                scene.Set(loader, "_itemType", item.Item1);
                scene.Set(loader, "_collider", slot.GetComponent<BoxCollider>());
                scene.Set(loader, "_ghost", scene.Child(slot, "Ghost"));
                Component component = slot.GetComponent(item.Item2);
                for (Type type = item.Item2; type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // The slot's label, timer and progress texts: events the scene wires to them.
                        if (typeof(UnityEventBase).IsAssignableFrom(field.FieldType)) field.SetValue(component, Activator.CreateInstance(field.FieldType));
                    }
                }
            }

            GameObject input = scene.Root("HubInput", typeof(HomeScreenInputManager));
            var inputManager = input.GetComponent<HomeScreenInputManager>();
            scene.Set(inputManager, "_homeScreenCamera", camera.GetComponent<Camera>());
            scene.Set(inputManager, "_cameraParent", scene.Child(input, "CameraParent").transform);
            scene.Set(inputManager, "_minPosTransform", scene.Child(input, "MinPos").transform);
            scene.Set(inputManager, "_maxPosTransform", scene.Child(input, "MaxPos").transform);
            scene.Set(inputManager, "_delayAndDistanceCurve", AnimationCurve.Linear(0, 0, 1, 1));
        }
    }
}
