/*
 * Drives a ScreenTestGame frame by frame and checks what its ScreenManager does: how screens
 * stack, how they transition on and off, which screen gets input, how InputScreen registers boxes,
 * and how the loading, loading-box and message-box screens close. Each test starts a fresh game in
 * a using block, adds screens, calls Frame, Press or Tap, and then asserts on counters kept by
 * CountingScreen. The static InputScreen registry and Session outlive a single game. The Game
 * collection keeps these tests from running in parallel with each other.
 */
using System;
using System.Linq;
using System.Threading;
using InfiniteCave;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace InfiniteCave.Tests
{
    /// <summary>
    /// Screens stack, get input only on top, transition on and off, exit, and show popups.
    /// </summary>
    [Collection("Game")]
    public class ScreenManagerTests
    {
        [Fact]
        public void AnAddedScreenLoadsAndTransitionsOnToActive()
        {
            using (ScreenTestGame game = new ScreenTestGame().Start())
            {
                // onSeconds gives a 0.1 s transition. After one frame the alpha lies between 0.1
                // and 0.2, and after seven frames in all the transition has finished, so the
                // screen is Active at full alpha.
                CountingScreen screen = new CountingScreen(onSeconds: 0.1);
                game.ScreenManager.AddScreen(screen);
                // On the game thread, AddScreen loads the screen at once, before any frame runs.
                Assert.Equal(1, screen.Loads);

                game.Frame();
                Assert.Equal(ScreenState.TransitionOn, screen.ScreenState);
                Assert.InRange(screen.TransitionAlpha, 0.1f, 0.2f);

                for (int i = 0; i < 6; i++)
                {
                    game.Frame();
                }
                Assert.Equal(ScreenState.Active, screen.ScreenState);
                Assert.Equal(1f, screen.TransitionAlpha);
            }
        }

        [Fact]
        public void OnlyTheTopScreenHandlesInputAndHasItsBoxesRegistered()
        {
            using (ScreenTestGame game = new ScreenTestGame().Start())
            {
                CountingScreen bottom = new CountingScreen();
                CountingScreen top = new CountingScreen(isPopup: true);
                game.ScreenManager.AddScreen(bottom);
                game.Frame();
                Assert.True(InputScreen.Contains(bottom.Box));

                game.ScreenManager.AddScreen(top);
                game.Frame();

                // Bottom's single input came from the first frame, when it was alone. In the
                // second frame only the popup on top got input, even though the bottom screen
                // stays on the stack.
                Assert.Equal(1, bottom.Inputs);
                Assert.Equal(1, top.Inputs);
                Assert.True(top.IsActive);
                Assert.False(bottom.IsActive);
                Assert.True(InputScreen.Contains(top.Box));
                Assert.False(InputScreen.Contains(bottom.Box));
            }
        }

        [Fact]
        public void APopupLeavesTheScreenBelowDrawnAndAFullScreenHidesIt()
        {
            using (ScreenTestGame game = new ScreenTestGame().Start())
            {
                CountingScreen bottom = new CountingScreen();
                game.ScreenManager.AddScreen(bottom);
                game.ScreenManager.AddScreen(new CountingScreen(isPopup: true));
                game.Frame();
                Assert.Equal(ScreenState.Active, bottom.ScreenState);
                // The popup leaves the screen below Active, and it was drawn in that frame.
                Assert.Equal(1, bottom.Draws);

                game.ScreenManager.AddScreen(new CountingScreen());
                game.Frame();
                game.Frame();
                Assert.Equal(ScreenState.Hidden, bottom.ScreenState);
                // Draws is still 1 after two more frames, so once a full screen covers it, the
                // bottom screen is Hidden and is not drawn.
                Assert.Equal(1, bottom.Draws);
            }
        }

        [Fact]
        public void AnExitingScreenTransitionsOffRaisesExitingOnceThenIsRemoved()
        {
            using (ScreenTestGame game = new ScreenTestGame().Start())
            {
                CountingScreen bottom = new CountingScreen();
                CountingScreen top = new CountingScreen(offSeconds: 0.1);
                int exiting = 0;
                top.Exiting += (sender, e) => exiting++;
                game.ScreenManager.AddScreen(bottom);
                game.ScreenManager.AddScreen(top);
                game.Frame();

                top.ExitScreen();
                // The second call is a duplicate, and the count of 1 below shows that Exiting is
                // raised only once.
                top.ExitScreen();
                game.Frame();

                Assert.Equal(1, exiting);
                Assert.Equal(ScreenState.TransitionOff, top.ScreenState);
                // Top's single input is from the frame before it exited. Once it is TransitionOff
                // it gets no more input, and the bottom screen takes the input and gets its box
                // registered again.
                Assert.Equal(1, top.Inputs);
                Assert.Equal(1, bottom.Inputs);
                Assert.True(InputScreen.Contains(bottom.Box));

                // Six more frames outlast the 0.1 s transition off, after which top has been
                // removed from the stack.
                for (int i = 0; i < 6; i++)
                {
                    game.Frame();
                }
                Assert.Equal(new GameScreen[] { bottom }, game.ScreenManager.GetScreens());
            }
        }

        [Fact]
        public void ExitingWithoutATransitionRemovesAtOnce()
        {
            using (ScreenTestGame game = new ScreenTestGame().Start())
            {
                CountingScreen screen = new CountingScreen();
                game.ScreenManager.AddScreen(screen);

                // With no transition off, ExitScreen removes the screen at once, without waiting
                // for a frame.
                screen.ExitScreen();

                Assert.Empty(game.ScreenManager.GetScreens());
            }
        }

        [Fact]
        public void AScreenAddedFromAnotherThreadLoadsOnTheGameThread()
        {
            using (ScreenTestGame game = new ScreenTestGame().Start())
            {
                CountingScreen screen = new CountingScreen();
                Thread worker = new Thread(() => game.ScreenManager.AddScreen(screen));
                worker.Start();
                worker.Join();
                // A screen added from another thread is only queued. It is not on the stack until
                // the game thread runs a frame.
                Assert.Empty(game.ScreenManager.GetScreens());

                game.Frame();

                Assert.Same(screen, game.TopScreen);
                // The screen was loaded on the thread that calls Frame, not on the worker.
                Assert.Equal(Environment.CurrentManagedThreadId, screen.LoadThreadId);
            }
        }

        [Fact]
        public void ABoxRegisteredAgainStartsFromNone()
        {
            using (ScreenTestGame game = new ScreenTestGame().Start())
            {
                CountingScreen bottom = new CountingScreen();
                CountingScreen top = new CountingScreen();
                game.ScreenManager.AddScreen(bottom);
                game.Frame();

                // Pressed when it loses the focus: InputScreen no longer updates it.
                game.Frame(game.MouseAt(bottom.Box.bounds.Center, true));
                game.ScreenManager.AddScreen(top);
                // Bottom stays DOWN because, once top has the focus, InputScreen no longer updates
                // bottom's box.
                game.Frame(game.MouseAt(bottom.Box.bounds.Center, true));
                Assert.Equal(InputBox.TouchCondition.DOWN, bottom.Box.condition);

                top.ExitScreen();
                game.Frame();

                Assert.True(InputScreen.Contains(bottom.Box));
                // When top exits and bottom's box is registered again, its condition is reset to
                // NONE instead of keeping the stale DOWN.
                Assert.Equal(InputBox.TouchCondition.NONE, bottom.Box.condition);
            }
        }

        [Fact]
        public void LoadingScreenReplacesTheScreensOnceTheyAreGone()
        {
            using (ScreenTestGame game = new ScreenTestGame().Start())
            {
                CountingScreen menu = new CountingScreen(offSeconds: 0.05);
                CountingScreen next = new CountingScreen();
                game.ScreenManager.AddScreen(menu);
                game.Frame();

                // A session another test left would add its level-up screen after the load.
                Session.EndSession();
                LoadingScreen.Load(game.ScreenManager, true, next);
                // The menu first transitions off over 0.05 s. The loop stops as soon as next has
                // loaded, giving up after 40 frames, and then only next may be on the stack.
                for (int i = 0; i < 40 && next.Loads == 0; i++)
                {
                    game.Frame();
                }

                Assert.Equal(new GameScreen[] { next }, game.ScreenManager.GetScreens());
            }
        }

        [Fact]
        public void LoadingBoxScreenRunsItsThreadThenRaisesFinishedOnceAndCloses()
        {
            using (ScreenTestGame game = new ScreenTestGame().Start())
            {
                bool ran = false;
                int finished = 0;
                LoadingBoxScreen box = new LoadingBoxScreen("Loading", "Please wait...", new Thread(() => ran = true));
                box.Finished += (sender, e) => finished++;
                game.ScreenManager.AddScreen(box);
                // JoinThreads is called before any frame, so the 30 frames only have to cover the
                // box noticing that its work is done and closing.
                game.ScreenManager.JoinThreads();

                for (int i = 0; i < 30; i++)
                {
                    game.Frame();
                }

                Assert.True(ran);
                // Finished is raised exactly once across all 30 frames, and the box then leaves
                // the stack empty.
                Assert.Equal(1, finished);
                Assert.Empty(game.ScreenManager.GetScreens());
            }
        }

        [Fact]
        public void AConfirmationRaisesAcceptedOnOkAndNotOnBack()
        {
            using (ScreenTestGame game = new ScreenTestGame().Start())
            {
                int accepted = 0;
                MessageBoxScreen yes = new MessageBoxScreen("Overwrite?", false);
                yes.Accepted += (sender, e) => accepted++;
                game.ScreenManager.AddScreen(yes);
                game.Frame();
                // Enter raises Accepted and starts the exit.
                game.Press(Keys.Enter);
                Assert.Equal(1, accepted);
                Assert.True(yes.IsExiting);

                MessageBoxScreen no = new MessageBoxScreen("Overwrite?", false);
                no.Accepted += (sender, e) => accepted++;
                game.ScreenManager.AddScreen(no);
                game.Frame();
                game.Press(Keys.Escape);
                // Escape closes the second box as well, but Accepted stays at 1.
                Assert.Equal(1, accepted);
                Assert.True(no.IsExiting);
            }
        }

        [Fact]
        public void ANoticeClosesOnItsButtonAndABoxWithoutButtonsOnlyWhenItsOwnerClosesIt()
        {
            using (ScreenTestGame game = new ScreenTestGame().Start())
            {
                MessageBoxScreen loading = new MessageBoxScreen("Loading", "Loading your game...");
                MessageBoxScreen notice = new MessageBoxScreen("Alert", "Item was not purchased.", "OK");
                game.ScreenManager.AddScreen(loading);
                game.ScreenManager.AddScreen(notice);
                game.Frame();

                // The notice's only button is its first input box, and tapping it starts the
                // notice's exit.
                game.Tap(notice.InputBoxes[0]);
                Assert.True(notice.IsExiting);

                game.Press(Keys.Enter);
                game.Press(Keys.Escape);
                // The box made without a button ignores Enter and Escape even when it is the
                // screen left under an exiting notice.
                Assert.False(loading.IsExiting);

                // Only a direct ExitScreen call closes it.
                loading.ExitScreen();
                Assert.True(loading.IsExiting);
            }
        }
    }
}
