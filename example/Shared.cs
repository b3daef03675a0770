using UnityEngine;
using UnityEngine.UI;
using static Example.Kit;

namespace Example
{
    /// <summary>
    /// Objects both scenes hold.
    /// </summary>
    static class Shared
    {
        /// <summary>
        /// The in-game ad window; the first one is kept across scenes and later copies remove
        /// themselves.
        /// </summary>
        public static void Ads()
        {
            var ads = Obj("Ads");
            Add<MIBEVO_Show>(ads);
            var canvas = Ui("AdCanvas", ads.transform);
            Add<Canvas>(canvas);
            Label("FakeMessageText", canvas.transform);
            Button("CloseButton", canvas.transform);
        }

        public static void Loading()
        {
            var back = Image("Loading backdrop", null, Sprite("loading"), active: false);
            Add<Loading>(Obj("Loading"), l =>
            {
                l.Back = back.gameObject;
                l.Progress = Slider("Loading progress", back.transform);
            });
        }
    }
}
