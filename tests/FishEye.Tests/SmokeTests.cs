using Xunit;
public class SmokeTests { [Fact] public void Runs() { Assert.Equal(304.8, Alviria.Revit.Utils.UnitConverter.Millimeters(1), 6); } }
