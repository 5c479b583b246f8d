/*
 * Settings record that stores the settings layout revision, the ushort 2, as a 16-bit secure
 * parameter under the version id.
 */
using System;

namespace IglaLib.Stm.SettingsRev2
{
    public sealed class SettingsRevisionNumber : SettingsRecord
    {
        public const ushort CurrentSettingsRevison = 2;

        public SettingsRevisionNumber() : base(new SettingsHeader(SettingsId.PARAM_ID_VERS, SettingsSecureFlag.PARAM_SECURE, SettingsState.PARAM_16_t),
                    BitConverter.GetBytes(CurrentSettingsRevison))
        {
        }
    }
}
