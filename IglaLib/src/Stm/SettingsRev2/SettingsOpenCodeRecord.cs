/*
 * Settings record carrying the open code, converted by STMCode with argument 5, under the PIN2 id,
 * marked secure and typed as a 32-bit parameter.
 */
namespace IglaLib.Stm.SettingsRev2
{
    public sealed class SettingsOpenCodeRecord : SettingsRecord
    {
        public SettingsOpenCodeRecord(string openCode) : base(new SettingsHeader(SettingsId.PARAM_ID_PIN2, SettingsSecureFlag.PARAM_SECURE, SettingsState.PARAM_32_t),
                    STMCode.FromString(openCode, 5).toByteArray())
        {
        }
    }
}
