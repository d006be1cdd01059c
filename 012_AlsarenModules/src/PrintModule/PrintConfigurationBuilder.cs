/*
 * Turns the text form into a new PrintConfiguration by running FromString on a default-filled
 * instance, so keys absent from the text keep their defaults.
 */
namespace Alsaren.Modules.PrintModule
{
    public class PrintConfigurationBuilder
    {
        public string Label { get; protected set; }

        public PrintConfigurationBuilder()
        {
            Label = "PrintConfiguration";
        }
        public virtual PrintConfiguration Create(string value)
        {
            PrintConfiguration config = new PrintConfiguration();
            config.FromString(value);

            return config;
        }
    }
}
