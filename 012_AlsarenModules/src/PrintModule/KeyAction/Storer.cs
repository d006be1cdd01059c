/*
 * Base for store destinations: each destination stores in a given format and supplies its default
 * configuration.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ImageStorage;

namespace Alsaren.Modules.PrintModule.KeyAction
{
    public abstract class Storer
    {
        public abstract void Store(StoreFileFormat format, ExtraCommand extraCommand);
        public abstract StoreConfiguration DefaultConfiguration();
       
    }
}
