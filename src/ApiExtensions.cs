using System;
using System.Collections.Generic;
using System.Data.Linq.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Resto.Front.Api.DalneNix;
using Resto.Front.Api.Data.Fidelity;
using Resto.Front.Api.Editors;

namespace Resto.Front.Api.DalneNix
{
    public static class ApiExtensions
    {
        // Замена части строки по индексу
        public static string ReplaceAt(this string str, int index, int length, string replace)
        {
            return str.Remove(index, Math.Min(length, str.Length - index))
                .Insert(index, replace);
        }

        // количество знаков после запятой
        public static int NumberDecimalDigits => PluginContext.Operations.GetHostRestaurant().Currency.FormatInfo.NumberDecimalDigits;

        // вычислить НДС из цены с НДС
        // sumWVat - цена с НДС
        // taxPercent - процент НДС
        public static decimal GetTax(this decimal sumWVat, decimal taxPercent)
        {
            // Tax is taken out of a gross price, e.g. 118 at 18% gives 118 - 118/1.18 = 18.00 when
            // the currency has two decimals. Banker's rounding sends 0.125 to 0.12.
            return decimal.Round(sumWVat - (sumWVat / (1 + taxPercent / 100)), NumberDecimalDigits, MidpointRounding.ToEven);
        }

        // округление
        public static decimal ToDecimalN(this decimal sum)
        {
            return decimal.Round(sum, NumberDecimalDigits, MidpointRounding.ToEven);
        }

        // строка в INT
        public static int ToInt(this string str)
        {
            // This value is returned for null, empty, non-numeric or out-of-range text, so callers
            // cannot tell it apart from a parsed -1978.
            int result = -1978;
            if (int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
            {
                result = i;
            }
            return result;
        }


        private static JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };

        // подготовить Json к записи в лог
        // скрывает значения access_token и password
        // formatting - стиль json
        public static string PrepareJson(this string jsonSer, Formatting formatting = Formatting.None)
        {
            // Throws if the text is not valid JSON, so non-JSON text cannot be passed here.
            JToken root = JToken.Parse(jsonSer);
            // Collects every object at any depth plus the root itself, so a root-level object that
            // holds access_token or password is masked too. ToList is taken before editing, so the
            // tree is not changed while it is being walked.
            IEnumerable<JObject> list = root
                .SelectTokens("$..*")
                .Concat(new[] { root })
                .OfType<JObject>()
                .Where(x => x.Property("access_token") != null || x.Property("password") != null)
                .ToList();
            if (list.Any())
            {
                foreach (JObject item in list)
                {
                    // Both keys are written on every matched object, so an object that had only
                    // one of them gains the other, masked.
                    item["access_token"] = "******";
                    item["password"] = "******";
                }
                return JsonConvert.SerializeObject(root, formatting, jsonSerializerSettings);
            }
            // When nothing is masked the input is returned unchanged, and the formatting argument
            // is ignored.
            return jsonSer;
        }


        // Debug команда
        public static void Debug(this ILog log, object data, [CallerMemberName] string memberName = "", [CallerLineNumber] long lineNumber = 0, [CallerFilePath] string filename = "")
        {
            // The object is serialized, then its tokens and passwords are masked before anything
            // reaches the log. Serialization runs even when DebugMode is off.
            var dump = PrepareJson(JsonConvert.SerializeObject(data, jsonSerializerSettings));
            Debug(log, $"{memberName} (file:{Path.GetFileName(filename)} , line {lineNumber}) ::\n{dump}");
        }

        /// <summary>
        /// Debug команда - только в режиме Debug
        /// </summary>
        /// <param name="log">Лог</param>
        /// <param name="text">Строка для записи в лог</param>
        public static void Debug(this ILog log, string text)
        {
            // Text is written at Info level with a "(DEBUG) " prefix, and only while DebugMode is
            // set.
            if (Properties.Settings.Default.DebugMode) log.Info("(DEBUG) " + text);
        }


        // Extension method to obtain enums EnumMember value.
        // Usage: var enumItem = EnumType.Item;
        // var value = enumItem.GetEnumMemberValue();
        public static string GetEnumMemberValue(this System.Enum enumItem)
        {
            // Null is returned when the member has no EnumMember attribute.
            var memInfo = enumItem.GetType().GetMember(enumItem.ToString())[0];
            object[] attrs = memInfo.GetCustomAttributes(typeof(System.Runtime.Serialization.EnumMemberAttribute), false);
            if (attrs != null && attrs.Length > 0)
            {
                return ((System.Runtime.Serialization.EnumMemberAttribute)attrs[0]).Value;
            }
            return null;
        }
        // Техническое получение credentials для пользователя,
        // созданного плагином и работающего по пин-коду
        public static Api.Data.Security.ICredentials GetCredentials(this IOperationService operationService)
        {
            if (operationService == null) throw new ArgumentNullException(nameof(operationService));
            try
            {
                return operationService.AuthenticateByPin(Properties.Settings.Default.PluginUserPin);
            }
            catch (AuthenticationException)
            {
                PluginContext.Log.Warn("Cannot authenticate. Check pin for plugin user.");
                throw;
            }
        }

        // Техническое сохранение изменений в ядре системы
        // для пользователя, созданного плагином и работающего по пин-коду
        public static ISubmittedEntities SubmitChanges(this IOperationService os, IEditSession session)
        {
            if (os == null) throw new ArgumentNullException(nameof(os));
            if (session == null) throw new ArgumentNullException(nameof(session));
            // Credentials are fetched again for every submit, so a failed PIN login surfaces here
            // as AuthenticationException.
            return os.SubmitChanges(os.GetCredentials(), session);
        }


        // безопасное значение ENUM для строки - без эксцепшенов
        // если значение не распарсилось - возвращает defaultValue
        public static TEnum ToEnum<TEnum>(this string value, TEnum defaultValue)
        {
            // Null and whitespace-only text give defaultValue.
            if (string.IsNullOrEmpty(value?.Trim()))
            {
                return defaultValue;
            }
            try
            {
                // Parsing ignores case. Numeric text such as "5" also parses, even when no member
                // has that value.
                return (TEnum)Enum.Parse(typeof(TEnum), value.Trim(), true);
            }
            catch
            {
                return defaultValue;
            }
        }
        // валидация email
        public static bool IsValidEmail(this string emailaddress)
        {
            try
            {
                // Null or empty input throws ArgumentException, malformed input FormatException.
                new MailAddress(emailaddress);

                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
