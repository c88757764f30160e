/*
 * Maps country names to short codes using a text table that the static constructor parses once
 * into a single dictionary keyed by name. Name-to-code lookups use the dictionary directly, while
 * code-to-name lookups scan its values. The list methods return sorted copies of the keys or
 * values. Names that a lookup fails to find are appended to the public missingString so the gaps
 * can be inspected later.
 */
using System.Collections.Generic;
using System.Linq;

namespace Snippets
{
	public static class CountryHelper
	{
		/// <summary>
		/// Key is the exact, case-sensitive country name and value is its code; only the static
		/// constructor fills it.
		/// </summary>
		static Dictionary<string, string> dict = new Dictionary <string, string>();

		/// <summary>
		/// Newline-separated record of every name that getCountryCode could not find; nothing here
		/// clears it, so it only grows.
		/// </summary>
		public static string missingString = "";

		static CountryHelper()
		{
			// One entry per line: the name, then tabs or spaces, then the code as the last word of
			// the line.
			const string cntstr = @"Outer space ;) A2
Afghanistan	AF
Albania	AL
Algeria	DZ
American Samoa	AS
Andorra	AD
Angola	AO
Anguilla	AI
Antarctica	AQ
Antigua & Barbuda	AG
Argentina	AR
Armenia	AM
Aruba	AW
Australia	AU
Austria	AT
Azerbaijan	AZ
Bahama	BS
Bahrain	BH
Bangladesh	BD
Barbados	BB
Belarus	BY
Belgium	BE
Belize	BZ
Benin	BJ
Bermuda	BM
Bhutan	BT
Bolivia	BO
Bosnia and Herzegovina	BA
Botswana	BW
Bouvet Island	BV
Brazil	BR
British Indian Ocean Territory	IO
British Virgin Islands	VG
Brunei Darussalam	BN
Bulgaria	BG
Burkina Faso	BF
Burundi	BI
Cambodia	KH
Cameroon	CM
Canada	CA
Cape Verde	CV
Catalonia CT
Cayman Islands	KY
Central African Republic	CF
Chad	TD
Chile	CL
China	CN
Christmas Island	CX
Cocos (Keeling) Islands	CC
Colombia	CO
Comoros	KM
Congo	CG
Cook Iislands	CK
Costa Rica	CR
Côte D'ivoire (Ivory Coast)	CI
Croatia	HR
Cuba	CU
Cyprus	CY
Czech Republic	CZ
Denmark	DK
Djibouti	DJ
Dominica	DM
Dominican Republic	DO
East Timor	TP
Ecuador	EC
Egypt	EG
El Salvador	SV
England	ENG
Equatorial Guinea	GQ
Eritrea	ER
Estonia	EE
Ethiopia	ET
Europe	EU
Falkland Islands (Malvinas)	FK
Faroe Islands	FO
Fiji	FJ
Finland	FI
France	FR
France, Metropolitan	FX
French Guiana	GF
French Polynesia	PF
French Southern Territories	TF
Gabon	GA
Gambia	GM
Georgia	GE
Germany	DE
Ghana	GH
Gibraltar	GI
Greece	GR
Greenland	GL
Grenada	GD
Guadeloupe	GP
Guam	GU
Guatemala	GT
Guinea	GN
Guinea-Bissau	GW
Guyana	GY
Haiti	HT
Heard & McDonald Islands	HM
Honduras	HN
Hong Kong	HK
Hungary	HU
Iceland	IS
India	IN
Indonesia	ID
Iraq	IQ
Ireland	IE
Iran	IR
Israel	IL
Italy	IT
Jamaica	JM
Japan	JP
Jordan	JO
Kazakhstan	KZ
Kenya	KE
Kiribati	KI
Korea, Democratic People's Republic of	KP
South Korea    KR
Kuwait	KW
Kyrgyzstan	KG
Lao People's Democratic Republic	LA
Latvia	LV
Lebanon	LB
Lesotho	LS
Liberia	LR
Libyan Arab Jamahiriya	LY
Liechtenstein	LI
Lithuania	LT
Luxembourg	LU
Macau	MO
Macedonia, Republic of	 MK
Madagascar	MG
Malawi	MW
Malaysia	MY
Maldives	MV
Mali	ML
Malta	MT
Marshall Islands	MH
Martinique	MQ
Mauritania	MR
Mauritius	MU
Mayotte	YT
Mexico	MX
Micronesia	FM
Moldova, Republic of	MD
Monaco	MC
Mongolia	MN
Monserrat	MS
Montenegro ME
Morocco	MA
Mozambique	MZ
Myanmar	MM
Nambia	NA
Nauru	NR
Nepal	NP
Netherlands	NL
Netherlands Antilles	AN
New Caledonia	NC
New Zealand	NZ
Nicaragua	NI
Niger	NE
Nigeria	NG
Niue	NU
Norfolk Island	NF
Northern Mariana Islands	MP
Norway	NO
Oman	OM
Pakistan	PK
Palau	PW
Panama	PA
Papua New Guinea	PG
Paraguay	PY
Peru	PE
Philippines	PH
Pirate	PPP
Pitcairn	PN
Poland	PL
Portugal	PT
Puerto Rico	PR
Qatar	QA
Réunion	RE
Romania	RO
Russian Federation	RU
Rwanda	RW
Saint Lucia	LC
Samoa	WS
San Marino	SM
Sao Tome & Principe	ST
Saudi Arabia	SA
Scotland   SCO
Senegal	SN
Serbia RS
Seychelles	SC
Sierra Leone	SL
Singapore	SG
Slovakia	SK
Slovenia	SI
Solomon Islands	SB
Somalia	SO
South Africa	ZA
South Georgia and the South Sandwich Islands	GS
Spain	ES
Sri Lanka	LK
St. Helena	SH
St. Kitts and Nevis	KN
St. Pierre & Miquelon	PM
St. Vincent & the Grenadines	VC
Sudan	SD
Suriname	SR
Svalbard & Jan Mayen Islands	SJ
Swaziland	SZ
Sweden	SE
Switzerland	CH
Syrian Arab Republic	SY
Taiwan    TW
Tajikistan	TJ
Tanzania, United Republic of	TZ
Thailand	TH
Tibet    TIB
Togo	TG
Tokelau	TK
Tonga	TO
Trinidad & Tobago	TT
Tunisia	TN
Turkey	TR
Turkmenistan	TM
Turks & Caicos Islands	TC
Tuvalu	TV
Uganda	UG
Ukraine	UA
United Arab Emirates	AE
United Kingdom    UK
United States Minor Outlying Islands	UM
USA	US
United States Virgin Islands	VI
Uruguay	UY
Uzbekistan	UZ
Vanuatu	VU
Vatican City State 	VA
Venezuela	VE
Viet Nam	VN
Wales   WAL
Wallis & Futuna Islands	WF
Western Sahara	EH
Yemen	YE
Zaire	ZR
Zambia	ZM
Zimbabwe	ZW";

			var ary = new List <string>(cntstr.Split('\n'));
			foreach (string fila in ary)
			{
				// Tabs become spaces so that the last space always sits just before the code,
				// whichever separator a line uses: "Macedonia, Republic of\t MK" splits just
				// before MK, giving name "Macedonia, Republic of" and code "MK".
				string cadena = fila.Replace('\t', ' ');
				int n = cadena.LastIndexOf(' ');
				// A line without any space cannot be split, and throwing inside the static
				// constructor fails type initialization, so every later use of the class throws.
				if (n == -1)
					throw new System.Exception("Error in country list");
				string nom = cadena.Substring(0, n).Trim();
				// Trim also drops a trailing carriage return, so the table parses the same way if
				// the source uses CRLF line endings.
				string codi = cadena.Substring(n).Trim();
				// Add throws on a repeated name, which would also fail type initialization.
				dict.Add(nom, codi);
			}
		}

		/// <summary>
		/// Gets the country code.
		/// </summary>
		/// <returns>The country code.</returns>
		/// <param name="cnt">Country name</param>
		public static string getCountryCode(string cnt)
		{
			string value;
			// On a miss, TryGetValue sets value to null, so the method returns null and records
			// the name; a null name makes TryGetValue throw ArgumentNullException.
			bool found = dict.TryGetValue(cnt, out value);
			if (!found)
			{
				missingString = missingString + cnt + "\n";
			}
			return value;
		}

	
		/// <summary>
		/// Gets the name of the country.
		/// </summary>
		/// <returns>The country name.</returns>
		/// <param name="code">Country code</param>
		public static string getCountryName(string code)
		{
			// Dictionary enumerates Keys and Values in the same order, so index i of both lists
			// refers to the same entry.
			var keylist = dict.Keys.ToList();
			var vallist = dict.Values.ToList();

			for (int i = 0; i < vallist.Count(); i++ )
			{
				// The first match wins if more than one name shares a code.
				if (vallist[i] == code) return keylist[i];
			}
			// Any code not in the table, including "-loading-", yields null.
			if (code == "-loading-") return null;
			return null ;
		}

	
		/// <summary>
		/// Gets the country list as strings.
		/// </summary>
		/// <returns>The country list as strings.</returns>
		public static List<string> getCountryList()
		{
			var keylist = dict.Keys.ToList();
			// CompareTo follows the current culture's ordering, so the order can differ between
			// cultures; the result is a fresh list the caller may change.
			keylist.Sort((s1,s2) => s1.CompareTo( s2)) ;
			return keylist;
		}

		/// <summary>
		/// Gets the country code list as strings.
		/// </summary>
		/// <returns>The country code list as strings.</returns>
		public static List<string> getCountryCodeList()
		{
			var vallist = dict.Values.ToList();
			// A code used by more than one name would appear once for each name.
			vallist.Sort((s1,s2) => s1.CompareTo( s2)) ;
			return vallist;
		}

	}

}
