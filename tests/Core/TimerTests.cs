using System.Collections.Generic;
using System.Threading;
using DorlaVia.Timer;
using Stubs.Engine;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TimerTests
{
    private static TimerController NewTimer(string id)
    {
        var timer = new GameObject("Timer").AddComponent<TimerController>();
        timer.SetTimerID(id);
        return timer;
    }

    [Fact]
    public void ARunningTimerTicksAndExpiresWhenItsTimeIsUpOnTheClock()
    {
        using (new TestWorld())
        {
            var timer = NewTimer("chest");
            var states = new List<TimerController.TimerState>();
            var ticks = new List<double>();
            timer.SignalOnTimerStateChange.AddListener(states.Add);
            timer.SignalOnTimeChange.AddListener(ticks.Add);

            timer.StartTimer(0.4, "slot2");
            Engine.Frame();

            Assert.Equal(TimerController.TimerState.Running, timer.State);
            Assert.Equal("slot2", timer.TimerParam);
            Assert.Single(ticks);
            Assert.InRange(ticks[0], 0.01, 0.4);

            Thread.Sleep(450);
            Engine.Frame();

            Assert.Equal(TimerController.TimerState.Expired, timer.State);
            Assert.Equal(new[] { TimerController.TimerState.Running, TimerController.TimerState.Expired }, states);
            Assert.Equal(0, timer.GetRemainingTimeInSeconds());
            Assert.True(TimerManager.Instance.tm.IsTimerExpired("chest"));
        }
    }

    [Fact]
    public void ATimerDoesNotExpireBeforeItsTimeWhateverTheFramesDo()
    {
        using (new TestWorld())
        {
            var timer = NewTimer("daily");
            timer.StartTimer(60);

            Engine.RunSeconds(120);

            Assert.Equal(TimerController.TimerState.Running, timer.State);
            Assert.InRange(timer.GetRemainingTimeInSeconds(), 50, 60);
        }
    }

    [Fact]
    public void TimersAreKeptInTheSavedDataForTheNextSession()
    {
        using (new TestWorld())
        {
            TimerManager.Instance.tm.CreateTimer("_openBRFC", 3600, "slot3");
            TimerManager.Instance.tm.CreateTimer("old", 0);

            Engine.Reset();

            var timers = TimerManager.Instance.tm;
            Assert.True(timers.IsTimerRunning("_openBRFC"));
            Assert.Equal("slot3", timers.GetRunningTimerInfo("_openBRFC").Param);
            Assert.InRange(timers.GetTimerExpirationDuration(timers.GetTimerInfo("_openBRFC")), 3590, 3600);
            Assert.True(timers.IsTimerExpired("old"));
            Assert.False(timers.IsTimerDefined("never"));
        }
    }

    [Fact]
    public void OnlyARunningTimerCanBeExpiredOrShortened()
    {
        using (new TestWorld())
        {
            var timers = TimerManager.Instance.tm;
            timers.CreateTimer("running", 600);
            timers.CreateTimer("expired", 0);

            timers.ChangeTimerDurationIfRunning("expired", 600);
            timers.ChangeTimerDurationIfRunning("missing", 600);
            timers.ChangeTimerDurationIfRunning("running", 30);

            Assert.True(timers.IsTimerExpired("expired"));
            Assert.False(timers.IsTimerDefined("missing"));
            Assert.InRange(timers.GetTimerExpirationDuration(timers.GetTimerInfo("running")), 25, 30);

            timers.SetExpiredIfRunning("running");
            Assert.True(timers.IsTimerExpired("running"));
            Assert.Null(timers.GetRunningTimerInfo("running"));
        }
    }

    [Fact]
    public void ATimerStartedElsewhereIsSeenByItsControllerOnTheNextFrame()
    {
        using (new TestWorld())
        {
            var timer = NewTimer("_openBRFC");
            Assert.Equal(TimerController.TimerState.NotRunning, timer.State);

            TimerManager.Instance.tm.CreateTimer("_openBRFC", 100, "slot1");
            Engine.Frame();

            Assert.Equal(TimerController.TimerState.Running, timer.State);
            Assert.Equal("slot1", timer.TimerParam);

            TimerManager.Instance.tm.RemoveTimer("_openBRFC");
            Engine.Frame();

            Assert.Equal(TimerController.TimerState.NotRunning, timer.State);
        }
    }

    [Fact]
    public void TimeTakenOffARunningTimerShortensItAndTakingMoreThanIsLeftExpiresIt()
    {
        using (new TestWorld())
        {
            var timer = NewTimer("_openBRFC");
            timer.StartTimer(600, "slot1");

            timer.RemoveTime(300);
            Assert.InRange(timer.GetRemainingTimeInSeconds(), 290, 300);

            timer.RemoveExpiredTimer();
            Assert.Equal(TimerController.TimerState.Running, timer.State);

            timer.RemoveTime(900);
            Assert.Equal(TimerController.TimerState.Expired, timer.State);

            timer.RemoveExpiredTimer();
            Assert.Equal(TimerController.TimerState.NotRunning, timer.State);
            Assert.False(TimerManager.Instance.tm.IsTimerDefined("_openBRFC"));
        }
    }
}
