/*
 * Gives the out-of-storage title and message, each read from the Core resources every time it is
 * accessed.
 */
using CoreResources = DorsaTia.Core.Properties.Resources;

namespace DorsaTia.Core.Services
{
    public class TranslationService : ITranslationService
    {
        public string OutOfStorageTitle
        {
            get { return CoreResources.OutOfStorage_Title; }
        }

        public string OutOfStorageMessage
        {
            get { return CoreResources.OutOfStorage_Message; }
        }
    }
}
