/*
 * Tests for message delivery, property bindings, UI state changes and list bindings, each built
 * from GameObjects made by hand with no scene. The constructor clears the engine loop and the
 * message router before every test, so no frames or listeners carry over between tests.
 * AddComponentWithField adds a binding while its object is inactive and writes the binding's
 * private property name before the object is activated again. EngineLoop.Step and RunUntil advance
 * frames, so work that the bindings do on start or over time runs before the asserts. The Engine
 * collection keeps xUnit from running these tests in parallel with the other classes that share
 * the engine.
 */
using System.Collections.Generic;
using System.Reflection;
using Branevia.Messaging;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.UI.Base;
using Branevia.UI.Base.Config;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>
    /// The rules that the screens and services rest on: message delivery, bindings, UI states.
    /// </summary>
    [Collection("Engine")]
    public class FrameworkTests
    {
        public class BaseMessage
        {
        }

        public class DerivedMessage : BaseMessage
        {
        }

        public class OtherMessage
        {
        }

        public class ColorViewModel : ViewModel
        {
            public PropertyBinding<Color> Tint;
        }

        public class NamesViewModel : ViewModel
        {
            public PropertyBinding<List<string>> Names;
        }

        public class ProgressViewModel : ViewModel
        {
            public PropertyBinding<float> Progress;
        }

        public class Pet
        {
            public string Name;

            public void Feed()
            {
            }
        }

        public class PetsViewModel : ViewModel
        {
            public PropertyBinding<List<Pet>> Pets;
        }

        /// <summary>
        /// Logs each lifecycle call in order, with SetData's argument in the entry, so a test can
        /// check which calls a state change made and in what order.
        /// </summary>
        public class RecordingViewModel : ViewModel
        {
            public readonly List<string> Calls = new List<string>();

            public override void SetData(object data)
            {
                Calls.Add("SetData:" + data);
            }

            public override void OnShow()
            {
                Calls.Add("OnShow");
            }

            public override void OnHide()
            {
                Calls.Add("OnHide");
            }
        }

        /// <summary>
        /// xUnit makes a new instance for each test, so this reset runs before every test.
        /// </summary>
        public FrameworkTests()
        {
            EngineLoop.Reset();
            MessageRouter.Reset();
        }

        [Fact]
        public void RaisedMessageReachesOnlyTheListenersOfItsType()
        {
            List<string> received = new List<string>();
            // Kept in a variable so that the RemoveListener call below gets the same delegate
            // instance that was added.
            System.Action<DerivedMessage> derived = m => received.Add("derived");
            MessageRouter.AddListener<BaseMessage>(m => received.Add("base"));
            MessageRouter.AddListener(derived);
            MessageRouter.AddListener<OtherMessage>(m => received.Add("other"));

            MessageRouter.RaiseMessage(new DerivedMessage());
            // The BaseMessage listener does not fire for a DerivedMessage, so delivery matches the
            // raised type exactly, not its base types.
            Assert.Equal(new[] { "derived" }, received);

            MessageRouter.RemoveListener(derived);
            MessageRouter.RaiseMessage(new DerivedMessage());
            // The list still holds only the first raise's entry, so the second raise reached no
            // listener.
            Assert.Equal(new[] { "derived" }, received);
        }

        [Fact]
        public void ViewModelPropertyChangeUpdatesTheBoundComponent()
        {
            GameObject view = new GameObject("view");
            ColorViewModel viewModel = view.AddComponent<ColorViewModel>();
            GameObject imageObject = new GameObject("image");
            imageObject.transform.SetParent(view.transform);
            Image image = imageObject.AddComponent<Image>();
            // Set before the binding exists, so the first assert shows that the binding takes the
            // current value when it starts, not only later changes.
            viewModel.Tint.Value = Color.red;
            // The engine sets serialized fields before Awake; so does this.
            ColorBinding binding = AddComponentWithField<ColorBinding>(imageObject, "_bindingPropertyName", "Tint");
            EngineLoop.Step();
            Assert.Equal(Color.red, image.color);

            viewModel.Tint.Value = Color.blue;

            // No frame runs between the set and this assert, so the change reaches the image
            // during the Value setter.
            Assert.Equal(Color.blue, image.color);
            Assert.NotNull(binding);
        }

        [Fact]
        public void ChangeStateMovesBetweenStatesAndTellsTheirViews()
        {
            GameObject root = new GameObject("ui");
            // The root stays inactive while the configuration, the views and the UIManager are
            // added, so none of them starts before all are in place.
            root.SetActive(false);
            UIConfiguration configuration = root.AddComponent<UIConfiguration>();
            configuration.Layer = 0;
            configuration.States.AddRange(new[] { "HOME", "SHOP" });
            RecordingViewModel home = AddView(root, "HOME");
            RecordingViewModel shop = AddView(root, "SHOP");
            UIManager uiManager = root.AddComponent<UIManager>();
            root.SetActive(true);
            EngineLoop.Step();
            List<string> changes = new List<string>();
            uiManager.OnAfterViewStateChange += (previous, next, layer, context) => changes.Add(previous + ">" + next + "@" + layer);

            uiManager.ChangeState("HOME");
            uiManager.ChangeState("SHOP", "gems");

            // NONE is the state reported before the first change; 0 is the layer set on the
            // configuration.
            Assert.Equal(new[] { "NONE>HOME@0", "HOME>SHOP@0" }, changes);
            Assert.Equal(new List<string> { "SHOP" }, uiManager.CurrentStates);
            // A state entered without a context leaves its views' data as it is (no SetData).
            Assert.Equal(new[] { "OnShow", "OnHide" }, home.Calls);
            Assert.Equal(new[] { "SetData:gems", "OnShow" }, shop.Calls);
            // Leaving HOME deactivates its view's object, and entering SHOP activates its view's
            // object.
            Assert.False(home.gameObject.activeSelf);
            Assert.True(shop.gameObject.activeSelf);
        }

        [Fact]
        public void ListOfItemsWithoutViewModelIsFilledAgainWhenItsValueIsSetASecondTime()
        {
            GameObject view = new GameObject("view");
            NamesViewModel viewModel = view.AddComponent<NamesViewModel>();
            GameObject list = new GameObject("list");
            list.transform.SetParent(view.transform);
            // The item template, a plain object under the list, as a scene holds it.
            GameObject template = new GameObject("item");
            template.transform.SetParent(list.transform);
            // Kept inactive so the binding does not start before ItemPrefab is set below.
            list.SetActive(false);
            ListBinding binding = AddComponentWithField<ListBinding>(list, "_bindingPropertyName", "Names");
            binding.ItemPrefab = template;
            list.SetActive(true);
            viewModel.Names.Value = new List<string> { "a", "b" };
            // The result is not checked here; the asserts at the end check the final count.
            EngineLoop.RunUntil(() => ActiveChildren(list) == 2, 2);

            viewModel.Names.Value = new List<string> { "a", "b", "c" };
            EngineLoop.RunUntil(() => ActiveChildren(list) == 3, 2);

            Assert.Equal(3, ActiveChildren(list));
            // Four children with three active: the first value's two items are not kept beside the
            // second value's three, which would make six.
            Assert.Equal(4, list.transform.childCount);
        }

        [Fact]
        public void RollingValueOfAFilledImageFillsItThroughTheFractionsUpToTheValue()
        {
            GameObject view = new GameObject("view");
            ProgressViewModel viewModel = view.AddComponent<ProgressViewModel>();
            GameObject bar = new GameObject("bar");
            bar.transform.SetParent(view.transform);
            Image fill = bar.AddComponent<Image>();
            fill.type = Image.Type.Filled;
            fill.fillAmount = 0;
            AddComponentWithField<RollingValueBinding>(bar, "_bindingPropertyName", "Progress");
            EngineLoop.Step();

            viewModel.Progress.Value = 0.8f;
            List<float> shown = new List<float>();
            // Records every frame's fill; the exact float compare ends the loop only when the
            // binding lands exactly on 0.8.
            EngineLoop.RunUntil(() => { shown.Add(fill.fillAmount); return fill.fillAmount == 0.8f; }, 5);

            Assert.Equal(0.8f, fill.fillAmount);
            // Some frame showing a fill between 0.2 and 0.6 proves the fill rose through fractions
            // instead of jumping from 0 to 0.8.
            Assert.Contains(shown, amount => amount > 0.2f && amount < 0.6f);
        }

        [Fact]
        public void AnObjectInAListsItemFindsTheItemsPropertyAndCommandThroughTheList()
        {
            GameObject view = new GameObject("view");
            PetsViewModel viewModel = view.AddComponent<PetsViewModel>();
            GameObject list = new GameObject("list");
            list.transform.SetParent(view.transform);
            GameObject template = new GameObject("item");
            template.transform.SetParent(list.transform);
            // The label is nested in the template, so each copied item has an object below the
            // item level.
            new GameObject("label").transform.SetParent(template.transform);
            list.SetActive(false);
            var binding = AddComponentWithField<Branevia.Pepe.Common.MVVM.CollectionBinding>(list, "_bindingPropertyName", "Pets");
            binding.ItemPrefab = template;
            list.SetActive(true);
            var pets = new List<Pet> { new Pet { Name = "Rex" }, new Pet { Name = "Tom" } };
            viewModel.Pets.Value = pets;
            EngineLoop.Step();

            // The asserts on "Tom" and pets[1] show that child 1 holds the second pet's item.
            GameObject label = list.transform.GetChild(1).Find("label").gameObject;
            // The lookup starts from the nested label and goes through its item to that item's
            // Pet, which supplies the Name field.
            Assert.Equal("Tom", binding.GetInjectedPropertyBinding(label, "Name")?.Value);
            Assert.Equal("Feed", binding.GetCommandBinding(label, "Feed", out object target)?.Name);
            Assert.Same(pets[1], target);
        }

        private static int ActiveChildren(GameObject parent)
        {
            int count = 0;
            // Enumerating a Transform gives only its direct children; activeSelf counts a child by
            // its own flag, even when the parent is inactive.
            foreach (Transform child in parent.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    count++;
                }
            }

            return count;
        }

        private static RecordingViewModel AddView(GameObject root, string state)
        {
            GameObject view = new GameObject(state);
            view.transform.SetParent(root.transform);
            // ShowOnStateList ties the view to the state that shares its name; the view model is
            // returned so the test can read its Calls.
            view.AddComponent<ViewConfiguration>().ShowOnStateList.Add(state);
            return view.AddComponent<RecordingViewModel>();
        }

        private static T AddComponentWithField<T>(GameObject gameObject, string field, object value) where T : Component
        {
            // The current active flag is saved so it can be restored at the end; a component added
            // to an inactive object does not get Awake until the object is activated.
            bool active = gameObject.activeSelf;
            gameObject.SetActive(false);
            T component = gameObject.AddComponent<T>();
            // Walks up the base types because GetField does not return private fields declared in
            // a base class. The first type that declares the field gets the value; if none does,
            // the component comes back with the field unset.
            for (System.Type type = typeof(T); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null)
                {
                    info.SetValue(component, value);
                    break;
                }
            }

            // If the object was active, its Awake runs here, after the field has been written.
            gameObject.SetActive(active);
            return component;
        }
    }
}
