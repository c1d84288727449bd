namespace Tests.Pixel
{
    /// <summary>
    /// Lets the scene builders of this folder set serialized fields as EngineTest does.
    /// </summary>
    public abstract class EngineTestAccess : EngineTest
    {
        public static new void Set(object target, string field, object value)
        {
            EngineTest.Set(target, field, value);
        }

        public static new TValue Get<TValue>(object target, string field)
        {
            return EngineTest.Get<TValue>(target, field);
        }
    }
}
