/*
 * Stores session values as named page fields: user name, token, organisation ids and names,
 * division contact details, feature entries and a verified time. Each property reads and writes
 * one field key through the inherited GetField and SetField, except AppFeatures, which spans two
 * indexed lists, so the values persist and synchronise with the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DORNEVAN.Common
{
    class SessionDetailsPage : Page
    {
        /// <summary>
        /// Constant for the "version" field below, which is separate from the base PageVersion.
        /// </summary>
        public const int LatestVersion = 1;

        private const string _versionFieldKey = "version";
        private const string _nameFieldKey = "name";
        private const string _tokenFieldKey = "token";
        private const string _countryFieldKey = "country";
        private const string _sectorFieldKey = "sector";
        private const string _companyFieldKey = "company";
        private const string _divisionFieldKey = "division";
        private const string _contactFieldKey = "contact";
        private const string _companyNameFieldKey = "companyName";
        private const string _divisionNameFieldKey = "divisionName";
        private const string _divisionWorkTelephoneFieldKey = "divisionWorkTelephone";
        private const string _divisionAddressFieldkey = "divisionAddress";
        private const string _featureAppFieldKey = "featureapp";
        private const string _featureCodeFieldKey = "featurecode";
        private const string _verifiedFieldKey = "verified";

        /// <summary>
        /// Stored under its own "version" key, independent of the base PageVersion, and read as 0
        /// when the field is absent.
        /// </summary>
        public int Version
        {
            get
            {
                return DefaultValue<IntField, int>(
                    GetField<IntField>(_versionFieldKey), f => f.Value, 0);
            }
            set
            {
                SetField(new IntField() { Key = _versionFieldKey, Value = value });
            }
        }

        /// <summary>
        /// The field must be set before this getter is read: GetField returns null for a missing or
        /// differently typed field, and .Value is then dereferenced. The same holds for the other
        /// getters without a DefaultValue.
        /// </summary>
        public string Name
        {
            get
            {
                return GetField<StringField>(_nameFieldKey).Value;
            }
            set
            {
                SetField(new StringField() { Key = _nameFieldKey, Value = value });
            }
        }

        public string Token
        {
            get
            {
                return GetField<StringField>(_tokenFieldKey).Value;
            }
            set
            {
                SetField(new StringField() { Key = _tokenFieldKey, Value = value });
            }
        }

        /// <summary>
        /// An IntField is required here; a value stored at "country" as another field type reads as
        /// missing.
        /// </summary>
        public int CountryId
        {
            get
            {
                return GetField<IntField>(_countryFieldKey).Value;
            }
            set
            {
                SetField(new IntField() { Key = _countryFieldKey, Value = value });
            }
        }

        public int SectorId
        {
            get
            {
                return GetField<IntField>(_sectorFieldKey).Value;
            }
            set
            {
                SetField(new IntField() { Key = _sectorFieldKey, Value = value });
            }
        }

        public int CompanyId
        {
            get
            {
                return GetField<IntField>(_companyFieldKey).Value;
            }
            set
            {
                SetField(new IntField() { Key = _companyFieldKey, Value = value });
            }
        }

        public int DivisionId
        {
            get
            {
                return GetField<IntField>(_divisionFieldKey).Value;
            }
            set
            {
                SetField(new IntField() { Key = _divisionFieldKey, Value = value });
            }
        }

        public int ContactId
        {
            get
            {
                return GetField<IntField>(_contactFieldKey).Value;
            }
            set
            {
                SetField(new IntField() { Key = _contactFieldKey, Value = value });
            }
        }

        public string CompanyName
        {
            get
            {
                return GetField<StringField>(_companyNameFieldKey).Value;
            }
            set
            {
                SetField(new StringField() { Key = _companyNameFieldKey, Value = value });
            }
        }

        public string DivisionName
        {
            get
            {
                return GetField<StringField>(_divisionNameFieldKey).Value;
            }
            set
            {
                SetField(new StringField() { Key = _divisionNameFieldKey, Value = value });
            }
        }

        /// <summary>
        /// Unlike the other string properties, reads "" instead of requiring the field to exist.
        /// </summary>
        public string DivisionWorkTelephone
        {
            get
            {
                return DefaultValue<StringField, string>(
                    GetField<StringField>(_divisionWorkTelephoneFieldKey), f => f.Value, "");
            }
            set
            {
                SetField(new StringField() { Key = _divisionWorkTelephoneFieldKey, Value = value });
            }
        }

        public string DivisionAddress
        {
            get
            {
                return GetField<StringField>(_divisionAddressFieldkey).Value;
            }
            set
            {
                SetField(new StringField() { Key = _divisionAddressFieldkey, Value = value });
            }
        }

        /// <summary>
        /// Stored as two parallel indexed lists: "featureapp-i" holds the app Guid as a string and
        /// "featurecode-i" holds the code. Two entries give featureapp-0, featureapp-1,
        /// featurecode-0 and featurecode-1, paired on read by Index.
        /// </summary>
        public AppFeature[] AppFeatures
        {
            get
            {
                IList<IntField> codes = GetFields<IntField>(_featureCodeFieldKey);
                // Single throws unless exactly one code shares each app entry's Index, and
                // Guid.Parse throws on a malformed string.
                return GetFields<StringField>(_featureAppFieldKey)
                    .Select(a => new AppFeature() { App = Guid.Parse(a.Value),
                        Feature = codes.Single(f => f.Index == a.Index).Value }).ToArray();
            }
            set
            {
                // value must be non-null and is enumerated once per list; each call also removes
                // entries beyond the new length, so a shorter array drops the old tail from both
                // lists.
                SetStringFields(_featureAppFieldKey, value.Select(v => v.App.ToString()));
                SetIntFields(_featureCodeFieldKey, value.Select(v => v.Feature));
            }
        }

        /// <summary>
        /// Has no default, so it must be set before it is read.
        /// </summary>
        public DateTime LastVerified
        {
            get
            {
                return GetField<DateField>(_verifiedFieldKey).Value;
            }
            set
            {
                SetField(new DateField() { Key = _verifiedFieldKey, Value = value });
            }
        }

    }
}
