/*
 * Holds one shared list of InputBox objects and, on each update, turns the current touch position
 * into a condition on each box. Initialize must run before any other method, because every method
 * goes through the static instance it creates. Update tests the touch in three passes
 * (InsideBounds, then InsideWiderBounds, then InsideLargerBounds) and uses a later pass only when
 * no box matched an earlier one. When the touch is released, Update turns held states into
 * TRIGGERED or OFF for one update.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace InfiniteCave
{
    public class InputScreen
    {
        private static InputScreen inputScreen;

        /// <summary>
        /// May hold the same box more than once, since Add never checks Contains first.
        /// </summary>
        private List<InputBox> boxes;

        public static void Initialize()
        {
            inputScreen = new InputScreen();

            inputScreen.boxes = new List<InputBox>();
        }

        public static void Add(InputBox box)
        {
            inputScreen.boxes.Add(box);
        }

        public static void Add(List<InputBox> boxes)
        {
            inputScreen.boxes.AddRange(boxes);
        }

        public static void Remove(InputBox box)
        {
            inputScreen.boxes.Remove(box);
        }

        /// <summary>
        /// List.Remove drops only the first equal entry, so a box that was added twice stays in the
        /// list once after one removal.
        /// </summary>
        public static void Remove(List<InputBox> boxes)
        {
            foreach (var box in boxes)
            {
                inputScreen.boxes.Remove(box);
            }
        }

        public static bool Contains(InputBox box)
        {
            return inputScreen.boxes.Contains(box);
        }

        /// <summary>
        /// isTouched says whether a touch is down now, and newTouch marks the update in which it
        /// began. Every box that matches the winning pass is updated, not just the first. A new
        /// touch sets DOWN. Later updates keep DOWN and set HOVER on any other matched box.
        /// </summary>
        public static void Update(bool isTouched, int x, int y, bool newTouch)
        {
            bool noBoxHit = true;
            if (isTouched)
            {
                foreach (var box in inputScreen.boxes)
                {
                    if (box.InsideBounds(x, y))
                    {
                        noBoxHit = false;
                        if (newTouch)
                        {
                            box.condition = InputBox.TouchCondition.DOWN;
                        }
                        else if (box.condition != InputBox.TouchCondition.DOWN)
                        {
                            box.condition = InputBox.TouchCondition.HOVER;
                        }
                    }
                }
                // The second and third passes run only when no box matched the tighter pass before
                // them, so a looser match can never take over a box hit by a tighter one.
                if (noBoxHit)
                {
                    foreach (var box in inputScreen.boxes)
                    {
                        if (box.InsideWiderBounds(x, y))
                        {
                            noBoxHit = false;
                            if (newTouch)
                            {
                                box.condition = InputBox.TouchCondition.DOWN;
                            }
                            else if (box.condition != InputBox.TouchCondition.DOWN)
                            {
                                box.condition = InputBox.TouchCondition.HOVER;
                            }
                        }
                    }
                    if (noBoxHit)
                    {
                        foreach (var box in inputScreen.boxes)
                        {
                            if (box.InsideLargerBounds(x, y))
                            {
                                noBoxHit = false;
                                if (newTouch)
                                {
                                    box.condition = InputBox.TouchCondition.DOWN;
                                }
                                else if (box.condition != InputBox.TouchCondition.DOWN)
                                {
                                    box.condition = InputBox.TouchCondition.HOVER;
                                }
                            }
                            else
                            {
                                // A box outside even the loosest bounds is reset, which also
                                // clears a DOWN left over from an earlier touch.
                                box.condition = InputBox.TouchCondition.NONE;
                            }
                        }
                    }
                    else
                    {
                        // A hit in the second pass resets every box outside its bounds, even boxes
                        // that would match the third pass.
                        foreach (var box in inputScreen.boxes)
                        {
                            if (!box.InsideWiderBounds(x, y))
                            {
                                box.condition = InputBox.TouchCondition.NONE;
                            }
                        }
                    }
                }
                else
                {
                    // Boxes outside the first-pass bounds lose their state, so sliding a finger
                    // off a DOWN box cancels it and releasing will not trigger it.
                    foreach (var box in inputScreen.boxes)
                    {
                        if (!box.InsideBounds(x, y))
                        {
                            box.condition = InputBox.TouchCondition.NONE;
                        }
                    }
                }
            }
            else
            {
                // On release, pressed boxes fire and hovered ones report OFF. Trace: new touch
                // over a box gives DOWN, dragging inside keeps DOWN, release gives TRIGGERED, and
                // the next untouched update gives NONE.
                foreach (var box in inputScreen.boxes)
                {
                    switch (box.condition)
                    {
                        case InputBox.TouchCondition.DOWN:
                            box.condition = InputBox.TouchCondition.TRIGGERED;
                            break;
                        case InputBox.TouchCondition.HOVER:
                            box.condition = InputBox.TouchCondition.OFF;
                            break;
                        // TRIGGERED and OFF therefore last exactly one untouched update before
                        // they fall back to NONE.
                        default:
                            box.condition = InputBox.TouchCondition.NONE;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the list, so every box is dropped and the next Update changes nothing.
        /// </summary>
        public static void ClearAll()
        {
            inputScreen.boxes = new List<InputBox>();
        }
    }
}
