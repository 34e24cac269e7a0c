// Stands in for the native game (C++/Direct3D engine and renderer) behind the page's drawing surface.
using System.Collections.Generic;
using Windows.Foundation;

namespace BadlandComponent
{
    public enum Cocos2dEvent
    {
        KEYBOARD_SHOW,
        KEYBOARD_HIDE
    }

    public enum Cocos2dKeyEvent
    {
        KEYPAD_NORMAL,
        KEYPAD_ESCAPE,
        KEYPAD_BACKSPACE,
        KEYPAD_ENTER
    }

    public delegate void Cocos2dEventDelegate(Cocos2dEvent theEvent);

    // The game's drawing and also the manipulation handler of the surface.
    public sealed class Direct3DInterop
    {
        private Cocos2dEventDelegate cocos2dEventDelegate;

        public Size WindowBounds { get; set; }

        public Size NativeResolution { get; set; }

        public Size RenderResolution { get; set; }

        // Host-side: what the game holds and what reached it.
        public object ContentProvider { get; private set; }
        public bool Suspended { get; private set; }
        public bool InLevel { get; set; }
        public readonly List<KeyValuePair<Cocos2dKeyEvent, string>> KeyEvents = new List<KeyValuePair<Cocos2dKeyEvent, string>>();
        public int NumClonesSaved, NumLevelsCompleted, TotalNumLevels, NumMissionsCompleted, TotalNumMissions, NumAchievementsCompleted, TotalNumAchievements;

        public object CreateContentProvider()
        {
            ContentProvider = new object();
            return ContentProvider;
        }

        public void SetCocos2dEventDelegate(Cocos2dEventDelegate eventDelegate)
        {
            cocos2dEventDelegate = eventDelegate;
        }

        // Host-side: the game asks for the keyboard or puts it away.
        public void RaiseCocos2dEvent(Cocos2dEvent theEvent)
        {
            cocos2dEventDelegate(theEvent);
        }

        public void OnSuspend()
        {
            Suspended = true;
        }

        public void OnResume()
        {
            Suspended = false;
        }

        // The game takes the back key in a level and leaves it to the phone at its menu.
        public bool OnBackKeyPress()
        {
            return InLevel;
        }

        public void OnCocos2dKeyEvent(Cocos2dKeyEvent key)
        {
            KeyEvents.Add(new KeyValuePair<Cocos2dKeyEvent, string>(key, null));
        }

        public void OnCocos2dKeyEvent(Cocos2dKeyEvent key, string text)
        {
            KeyEvents.Add(new KeyValuePair<Cocos2dKeyEvent, string>(key, text));
        }

        public int getNumClonesSaved() { return NumClonesSaved; }
        public int getNumLevelsCompleted() { return NumLevelsCompleted; }
        public int getTotalNumLevels() { return TotalNumLevels; }
        public int getNumMissionsCompleted() { return NumMissionsCompleted; }
        public int getTotalNumMissions() { return TotalNumMissions; }
        public int getNumAchievementsCompleted() { return NumAchievementsCompleted; }
        public int getTotalNumAchievements() { return TotalNumAchievements; }
    }
}
