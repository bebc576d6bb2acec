using Xunit;
public class Smoke { [Fact] public void Starts() { Scenes.Start(System.IO.Path.GetTempFileName()); UnityEngine.Engine.Run(1); Assert.NotNull(Game.obj); } }
