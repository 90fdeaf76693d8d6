namespace Core.Modelo
{
    /// <summary>
    /// A game pad control. Only stored in configurations: a button is 1 when pressed, 0 when released.
    /// </summary>
    public class ControlXBox : Control
    {
        public override bool MatchesMinValue(int value)
        {
            return value == 0;
        }

        public override bool MatchesMaxValue(int value)
        {
            return value == 1;
        }
    }
}
