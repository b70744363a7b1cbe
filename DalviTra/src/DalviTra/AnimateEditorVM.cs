/*
 * Drives the animation panel for either the whole slide or the selected shapes, reading and
 * writing ZAnimation entries on PrepareEditorVM.Instance.Slide. RaiseProperty rebuilds the panel
 * state: it fills TempMoveIn, TempShake and TempMoveOut with existing animations and sets the
 * IfHave flags, and the view binds to these Temp objects directly. The click commands add or
 * remove one kind of animation, pass timeline edits to ActionManager, then send ShapeAnimator to
 * preview and AnimatorChange to report the change. DirectChange and TimeChange copy edits made on
 * a Temp object onto every matching timeline entry of the selected shapes.
 */
using System;
using System.Collections.Generic;

namespace DalviTra
{
    public class AnimateEditorVM : EditorBaseVM
    {
        /// <summary>
        /// Set by the constructor, so it holds the most recently created instance; other view
        /// models reach this one through it.
        /// </summary>
        public static AnimateEditorVM Instance;
        public AnimateEditorVM()
        {
            Instance = this;
        }

        /// <summary>
        /// When true, the panel edits the slide's own slideAnimation instead of the timeline
        /// entries of selected shapes; RaiseProperty and the handlers branch on it, so it must be
        /// set before RaiseProperty runs.
        /// </summary>
        private bool ifSlideAnimator = false;
        public bool IfSlideAnimator
        {
            set
            {
                ifSlideAnimator = value;
                this.RaisePropertyChanged("IfSlideAnimator");
            }
            get { return ifSlideAnimator; }
        }

        /// <summary>
        /// Set only by RaiseProperty: true when every selected shape has a MoveIn entry, or in
        /// slide mode when a slide animation exists.
        /// </summary>
        private bool ifHaveMoveIn = false;
        public bool IfHaveMoveIn
        {
            set
            {
                ifHaveMoveIn = value;
                this.RaisePropertyChanged("IfHaveMoveIn");
            }
            get { return ifHaveMoveIn; }
        }

        private bool ifHaveMoveOut = false;
        public bool IfHaveMoveOut
        {
            set
            {
                ifHaveMoveOut = value;
                this.RaisePropertyChanged("IfHaveMoveOut");
            }
            get { return ifHaveMoveOut; }
        }

        private bool ifHaveShake = false;
        public bool IfHaveShake
        {
            set
            {
                ifHaveShake = value;
                this.RaisePropertyChanged("IfHaveShake");
            }
            get { return ifHaveShake; }
        }

        /// <summary>
        /// Clears all three Temp objects and flags, then rebuilds them from the model. In slide
        /// mode only the move-in slot is used, filled from slideAnimation. In shape mode every
        /// timeline entry of a selected shape is counted by type, and a type's flag is set only
        /// when its count equals the number of selected shapes. Example: two selected shapes each
        /// own one MoveIn entry and only one owns a Shake entry, so moveInCount is 2 and shakeCount
        /// is 1; IfHaveMoveIn becomes true and IfHaveShake false, with TempShake cleared.
        /// </summary>
        public override void RaiseProperty()
        {
            base.RaiseProperty();
            TempMoveIn = null;
            TempMoveOut = null;
            TempShake = null;
            IfHaveMoveIn = false;
            IfHaveMoveOut = false;
            IfHaveShake = false;
            if (IfSlideAnimator)
            {
                if (PrepareEditorVM.Instance.Slide.slideAnimation != null)
                {
                    TempMoveIn = PrepareEditorVM.Instance.Slide.slideAnimation;
                    IfHaveMoveIn = true;
                }
            }
            else
            {
                if (PrepareEditorVM.Instance.SelectShapeVMs.Count > 0)
                {
                    // Creates an empty timeline on first use, so the loops below and the later Add
                    // and Remove calls have a collection to work on.
                    if (PrepareEditorVM.Instance.Slide.timeLine == null)
                    {
                        PrepareEditorVM.Instance.Slide.timeLine = new System.Collections.ObjectModel.ObservableCollection<ZAnimation>();
                    }
                    int moveInCount = 0;
                    int shakeCount = 0;
                    int moveOutCount = 0;
                    foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                    {
                        // When several entries match, each Temp property ends up holding the last
                        // one found, and that entry is the representative the view edits.
                        foreach (var z in PrepareEditorVM.Instance.Slide.timeLine)
                        {
                            if (z.shapeId == vm.Shape.id)
                            {
                                if (z.animationType == AnimationType.MoveIn)
                                {
                                    moveInCount += 1;
                                    TempMoveIn = z;
                                }
                                else if (z.animationType == AnimationType.Shake)
                                {
                                    shakeCount += 1;
                                    TempShake = z;
                                }
                                else if (z.animationType == AnimationType.MoveOut)
                                {
                                    moveOutCount += 1;
                                    TempMoveOut = z;
                                }
                            }
                        }
                    }
                    if (moveInCount == PrepareEditorVM.Instance.SelectShapeVMs.Count)
                    {
                        IfHaveMoveIn = true;
                    }
                    else
                    {
                        // A partial match clears the Temp object, so the panel shows no settings
                        // that apply to only some of the shapes.
                        TempMoveIn = null;
                        IfHaveMoveIn = false;
                    }
                    if (shakeCount == PrepareEditorVM.Instance.SelectShapeVMs.Count)
                    {
                        IfHaveShake = true;
                    }
                    else
                    {
                        TempShake = null;
                        IfHaveShake = false;
                    }
                    if (moveOutCount == PrepareEditorVM.Instance.SelectShapeVMs.Count)
                    {
                        IfHaveMoveOut = true;
                    }
                    else
                    {
                        TempMoveOut = null;
                        IfHaveMoveOut = false;
                    }
                }
            }
            
        }

        /// <summary>
        /// These backing fields are public; assigning them directly skips the change notification
        /// that the properties raise.
        /// </summary>
        public ZAnimation tempMoveIn = null;
        public ZAnimation tempShake = null;
        public ZAnimation tempMoveOut = null;

        public ZAnimation TempMoveIn
        {
            set
            {
                tempMoveIn = value;
                this.RaisePropertyChanged("TempMoveIn");
            }
            get { return tempMoveIn; }
        }

        public ZAnimation TempShake
        {
            set
            {
                tempShake = value;
                this.RaisePropertyChanged("TempShake");
            }
            get { return tempShake; }
        }

        public ZAnimation TempMoveOut
        {
            set
            {
                tempMoveOut = value;
                this.RaisePropertyChanged("TempMoveOut");
            }
            get { return tempMoveOut; }
        }

        /// <summary>
        /// Replaces the animation at the given location for every selected shape. Existing entries
        /// there are removed first, then one new entry per selected shape is appended to the end of
        /// the slide timeline with delay 0. The first new entry gets the Click condition and each
        /// later one gets SameLastOne. Returns the entry made for the last selected shape, or null
        /// when nothing is selected.
        /// </summary>
        public ZAnimation AddShapeAnimator(AnimationLocation location, AnimationType type, 
            AnimationDirection direct, double duration)
        {
            RemoveShapeAnimator(location);
            ZAnimation z = null;
            for (int i = 0; i < PrepareEditorVM.Instance.SelectShapeVMs.Count; i++)
            {
                ShapeBaseVM vm = PrepareEditorVM.Instance.SelectShapeVMs[i];
                z = new ZAnimation();
                z.animationLocation = location;
                z.animationType = type;
                z.animationDirection = direct;
                z.duration = duration;
                z.delay = 0;
                z.typeName = z.GetAnimationTypeName();
                z.shapeId = vm.Shape.id;
                z.shapeName = vm.Shape.GetShapeName();
                if(i == 0)
                {
                    z.animationCondition = AnimationCondition.Click;
                }
                else
                {
                    z.animationCondition = AnimationCondition.SameLastOne;
                }
                // Assumes Slide.timeLine is not null; RaiseProperty creates it whenever shapes are
                // selected.
                PrepareEditorVM.Instance.Slide.timeLine.Add(z);
            }
            return z;
        }

        /// <summary>
        /// Matches are collected into a separate list and removed afterwards, because removing from
        /// an ObservableCollection while foreach enumerates it throws InvalidOperationException.
        /// Only entries of selected shapes at this location are removed; other locations and other
        /// shapes stay.
        /// </summary>
        public void RemoveShapeAnimator(AnimationLocation location)
        {
            List<ZAnimation> removeList = new List<ZAnimation>();
            foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
            {
                foreach(var z in PrepareEditorVM.Instance.Slide.timeLine)
                {
                    if(z.shapeId == vm.Shape.id && z.animationLocation == location)
                    {
                        removeList.Add(z);
                    }
                }
            }
            foreach(var z in removeList)
            {
                PrepareEditorVM.Instance.Slide.timeLine.Remove(z);
            }
        }

        /// <summary>
        /// Sends one ShapeAnimator message for each matching entry, in selection order and then
        /// timeline order; nothing is sent when no entry matches.
        /// </summary>
        public void PlayShapeAnimator(AnimationLocation location)
        {
            foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
            {
                foreach (var z in PrepareEditorVM.Instance.Slide.timeLine)
                {
                    if (z.shapeId == vm.Shape.id && z.animationLocation == location)
                    {
                        Send((int)MessageENUM.ShapeAnimator, z, null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Created on first access and reused afterwards, so bindings always get the same command
        /// instance.
        /// </summary>
        GalaSoft.MvvmLight.Command.RelayCommand<string> moveInClick;
        public GalaSoft.MvvmLight.Command.RelayCommand<string> MoveInClick
        {
            get
            {
                if (moveInClick == null)
                {
                    moveInClick = new GalaSoft.MvvmLight.Command.RelayCommand<string>(MoveInClickEvent);
                }
                return moveInClick;
            }
        }
        /// <summary>
        /// The parameter is compared with the exact string "true": that value adds a move-in if
        /// none exists and previews it, and any other value removes it. Both branches end by
        /// sending AnimatorChange.
        /// </summary>
        private void MoveInClickEvent(string ifTrue)
        {
            if (ifTrue == "true")
            {
                if (ifSlideAnimator)
                {
                    // In slide mode a new page animation is built with fixed defaults (Right, 0.8
                    // duration, Click) and shapeId -1. It is stored as the slide's slideAnimation
                    // and recorded with ActionManager.AddAction, passing the new value and null as
                    // the old one.
                    if (TempMoveIn == null)
                    {
                        ZAnimation z = new ZAnimation();
                        z.animationLocation = AnimationLocation.Start;
                        z.animationType = AnimationType.MoveIn;
                        z.animationDirection = AnimationDirection.Right;
                        z.animationCondition = AnimationCondition.Click;
                        z.duration = 0.8;
                        z.delay = 0;
                        z.typeName = z.GetAnimationTypeName();
                        z.shapeId = -1;
                        z.shapeName = "页面";
                        PrepareEditorVM.Instance.Slide.slideAnimation = z;
                        TempMoveIn = z;
                        ActionManager.AddAction(ActionType.SlidePageAnimation, PrepareEditorVM.Instance.Slide, z, null, null);
                    }
                    // Previews the slide animation whether it was just created or already existed.
                    Send((int)MessageENUM.ShapeAnimator, PrepareEditorVM.Instance.Slide.slideAnimation, null, null);
                }
                else
                {
                    if (TempMoveIn == null)
                    {
                        // TempMoveIn is assigned inside the delegate given to ActionManager, so it
                        // shows the new entries only after that delegate has run.
                        ActionManager.AddSlideTimelineAction(() =>
                        {
                            TempMoveIn = AddShapeAnimator(AnimationLocation.Start,
                                AnimationType.MoveIn, AnimationDirection.Right, 0.8);
                        });
                    }
                    // PlayShapeAnimator reads the timeline, so it previews the new entries only if
                    // the delegate above has already run.
                    PlayShapeAnimator(AnimationLocation.Start);
                }
            }
            else
            {
                if (TempMoveIn != null)
                {
                    if (IfSlideAnimator)
                    {
                        // Records the removal by passing the current slideAnimation as the old
                        // value and null as the new one, before the field is cleared.
                        ActionManager.AddAction(ActionType.SlidePageAnimation, PrepareEditorVM.Instance.Slide, null, PrepareEditorVM.Instance.Slide.slideAnimation, null);
                        PrepareEditorVM.Instance.Slide.slideAnimation = null;
                    }
                    else
                    {
                        ActionManager.AddSlideTimelineAction(() =>
                        {
                            RemoveShapeAnimator(AnimationLocation.Start);
                        });
                    }
                    // Cleared here in both modes, outside any ActionManager delegate.
                    TempMoveIn = null;
                }
            }
            Send((int)MessageENUM.AnimatorChange);
        }

        GalaSoft.MvvmLight.Command.RelayCommand<string> moveOutClick;
        public GalaSoft.MvvmLight.Command.RelayCommand<string> MoveOutClick
        {
            get
            {
                if (moveOutClick == null)
                {
                    moveOutClick = new GalaSoft.MvvmLight.Command.RelayCommand<string>(MoveOutClickEvent);
                }
                return moveOutClick;
            }
        }
        /// <summary>
        /// Follows the same add, preview and remove pattern as MoveInClickEvent, using the Disapear
        /// location and MoveOut. It has no slide-mode branch, so it always edits the selected
        /// shapes' timeline entries.
        /// </summary>
        private void MoveOutClickEvent(string ifTrue)
        {
            if (ifTrue == "true")
            {
                if (TempMoveOut == null)
                {
                    ActionManager.AddSlideTimelineAction(() =>
                    {
                        TempMoveOut = AddShapeAnimator(AnimationLocation.Disapear, 
                            AnimationType.MoveOut, AnimationDirection.Right, 0.8);
                    });
                }
                PlayShapeAnimator(AnimationLocation.Disapear);
            }
            else
            {
                if (TempMoveOut != null)
                {
                    ActionManager.AddSlideTimelineAction(() =>
                    {
                        RemoveShapeAnimator(AnimationLocation.Disapear);
                    });
                    TempMoveOut = null;
                }
            }
            Send((int)MessageENUM.AnimatorChange);
        }

        GalaSoft.MvvmLight.Command.RelayCommand<string> shakeClick;
        public GalaSoft.MvvmLight.Command.RelayCommand<string> ShakeClick
        {
            get
            {
                if (shakeClick == null)
                {
                    shakeClick = new GalaSoft.MvvmLight.Command.RelayCommand<string>(ShakeClickEvent);
                }
                return shakeClick;
            }
        }
        /// <summary>
        /// Like MoveOutClickEvent, but for the Action location, adding a Shake with
        /// AnimationDirection.None and duration 1.
        /// </summary>
        private void ShakeClickEvent(string ifTrue)
        {
            if (ifTrue == "true")
            {
                if (TempShake == null)
                {
                    ActionManager.AddSlideTimelineAction(() =>
                    {
                        TempShake = AddShapeAnimator(AnimationLocation.Action,
                            AnimationType.Shake, AnimationDirection.None, 1);
                    });
                }
                PlayShapeAnimator(AnimationLocation.Action);
            }
            else
            {
                if (TempShake != null)
                {
                    ActionManager.AddSlideTimelineAction(() =>
                    {
                        RemoveShapeAnimator(AnimationLocation.Action);
                    });
                    TempShake = null;
                }
            }
            Send((int)MessageENUM.AnimatorChange);
        }

        GalaSoft.MvvmLight.Command.RelayCommand<string> directChange;
        public GalaSoft.MvvmLight.Command.RelayCommand<string> DirectChange
        {
            get
            {
                if (directChange == null)
                {
                    directChange = new GalaSoft.MvvmLight.Command.RelayCommand<string>(DirectChangeEvent);
                }
                return directChange;
            }
        }
        /// <summary>
        /// The view edits the direction on the representative Temp object. This method copies that
        /// direction to every matching entry of the selected shapes so they agree, then previews
        /// them. A parameter equal to "true" targets the Start location and TempMoveIn; any other
        /// value targets Disapear and TempMoveOut. In slide mode the direction is copied from
        /// TempMoveIn to slideAnimation instead.
        /// </summary>
        private void DirectChangeEvent(string ifStartLocation)
        {
            if (IfSlideAnimator)
            {
                PrepareEditorVM.Instance.Slide.slideAnimation.animationDirection = TempMoveIn.animationDirection;
                Send((int)MessageENUM.ShapeAnimator, PrepareEditorVM.Instance.Slide.slideAnimation, null, null);
            }
            else
            {
                foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    foreach (var z in PrepareEditorVM.Instance.Slide.timeLine)
                    {
                        if (ifStartLocation.Equals("true"))
                        {
                            if (z.shapeId == vm.Shape.id && z.animationLocation == AnimationLocation.Start)
                            {
                                z.animationDirection = TempMoveIn.animationDirection;
                            }
                        }
                        else
                        {
                            if (z.shapeId == vm.Shape.id && z.animationLocation == AnimationLocation.Disapear)
                            {
                                z.animationDirection = TempMoveOut.animationDirection;
                            }
                        }
                    }
                }
                if (ifStartLocation.Equals("true"))
                {
                    PlayShapeAnimator(AnimationLocation.Start);
                }
                else
                {
                    PlayShapeAnimator(AnimationLocation.Disapear);
                }
            }
        }

        GalaSoft.MvvmLight.Command.RelayCommand<string> timeChange;
        public GalaSoft.MvvmLight.Command.RelayCommand<string> TimeChange
        {
            get
            {
                if (timeChange == null)
                {
                    timeChange = new GalaSoft.MvvmLight.Command.RelayCommand<string>(TimeChangeEvent);
                }
                return timeChange;
            }
        }
        /// <summary>
        /// Copies duration and delay from the representative Temp object to each matching entry of
        /// the selected shapes, then previews that location. The parameter picks the slot: "0" is
        /// Start with TempMoveIn, "1" is Action with TempShake, and any other string is Disapear
        /// with TempMoveOut, so "2" updates the move-out entries. In slide mode only slideAnimation
        /// is updated, from TempMoveIn.
        /// </summary>
        private void TimeChangeEvent(string index)
        {
            if (IfSlideAnimator)
            {
                PrepareEditorVM.Instance.Slide.slideAnimation.duration = TempMoveIn.duration;
                PrepareEditorVM.Instance.Slide.slideAnimation.delay = TempMoveIn.delay;
                Send((int)MessageENUM.ShapeAnimator, PrepareEditorVM.Instance.Slide.slideAnimation, null, null);
            }
            else
            {
                foreach (var vm in PrepareEditorVM.Instance.SelectShapeVMs)
                {
                    foreach (var z in PrepareEditorVM.Instance.Slide.timeLine)
                    {
                        if (index.Equals("0"))
                        {
                            if (z.shapeId == vm.Shape.id && z.animationLocation == AnimationLocation.Start)
                            {
                                z.duration = TempMoveIn.duration;
                                z.delay = TempMoveIn.delay;
                            }
                        }
                        else if (index.Equals("1"))
                        {
                            if (z.shapeId == vm.Shape.id && z.animationLocation == AnimationLocation.Action)
                            {
                                z.duration = TempShake.duration;
                                z.delay = TempShake.delay;
                            }
                        }
                        else
                        {
                            if (z.shapeId == vm.Shape.id && z.animationLocation == AnimationLocation.Disapear)
                            {
                                z.duration = TempMoveOut.duration;
                                z.delay = TempMoveOut.delay;
                            }
                        }
                    }
                }
                if (index.Equals("0"))
                {
                    PlayShapeAnimator(AnimationLocation.Start);
                }
                else if (index.Equals("1"))
                {
                    PlayShapeAnimator(AnimationLocation.Action);
                }
                else
                {
                    PlayShapeAnimator(AnimationLocation.Disapear);
                }
            }
        }
    }
}
