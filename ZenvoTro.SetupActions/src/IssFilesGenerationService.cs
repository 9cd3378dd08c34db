/*
 * Generates two script include files from the public properties of a setup-info type by
 * reflection. GenerateIssFiles writes setupInfo.iss, a list of field declarations, and then
 * external.iss, which declares each optional argument with its default and assignment plus one
 * entry per action name. Both go into the current directory. Types, defaults and assignments come
 * from IssAttribute when present and are otherwise derived from the property type and
 * OptionalArgumentAttribute. Any failure, including a property type with no known mapping, is
 * logged and reported as -1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using CommandLine.Attributes;
using NString;

namespace ZenvoTro.SetupActions
{
    public static class IssFilesGenerationService
    {
        public static int GenerateIssFiles(Type setupInfoDerivedType, IReadOnlyList<string> actionNames, ISetupActionsLogger logger)
        {
            try
            {
                var setupInfoContent = GenerateSetupInfoIssFileContent(setupInfoDerivedType);
                // Files are overwritten; if the second write fails, setupInfo.iss stays written
                // while the method still returns -1.
                var setupInfoIssFilePath = Path.Combine(Environment.CurrentDirectory, "setupInfo.iss");
                File.WriteAllText(setupInfoIssFilePath, setupInfoContent);

                var externalIssFileContent = GenerateExternalIssFileContent(setupInfoDerivedType, actionNames);
                var externalIssFilePath = Path.Combine(Environment.CurrentDirectory, "external.iss");
                File.WriteAllText(externalIssFilePath, externalIssFileContent);
            }
            catch (Exception ex)
            {
                logger.Log(ex.ToString());
                return -1;
            }
            return 0;
        }

        private static string GenerateExternalIssFileContent(Type setupInfoType, IReadOnlyList<string> actionNames)
        {
            // Only called for properties already known to carry OptionalArgumentAttribute. Strings
            // are quoted, so "" becomes ''; other defaults use ToString, so false becomes False
            // and 0 becomes 0; a null default throws.
            string GetDefaultValue(PropertyInfo memberInfo)
            {
                var optArg = memberInfo.GetCustomAttribute<OptionalArgumentAttribute>();
                return optArg.DefaultValue is string
                    ? $"'{optArg.DefaultValue}'"
                    : (optArg.DefaultValue?.ToString() ?? throw new InvalidOperationException("invalid default value for field " + optArg.Name));
            }

            // Builds the script expression that turns the field into text. A string argument named
            // Workspace yields Encode64(GetStringAsUtf8(setupInfo.Workspace)) and a bool yields
            // BoolToStr(setupInfo.AllUsers); other unmapped types stay as the bare field
            // reference.
            string GetAssignedValue(PropertyInfo memberInfo)
            {
                var optArg = memberInfo.GetCustomAttribute<OptionalArgumentAttribute>();
                var assignedValue = $"setupInfo.{optArg.Name}";
                if (memberInfo.PropertyType == typeof(string))
                {
                    assignedValue = $"Encode64(GetStringAsUtf8({assignedValue}))";
                }
                if (memberInfo.PropertyType == typeof(bool))
                {
                    assignedValue = $"BoolToStr({assignedValue})";
                }
                else if (memberInfo.PropertyType == typeof(int))
                {
                    assignedValue = $"IntToStr({assignedValue})";
                }
                return assignedValue;
            }

            StringBuilder customArgumentsStringBuilder = new StringBuilder();

            foreach (var memberInfo in setupInfoType.GetProperties())
            {
                var optArg = memberInfo.GetCustomAttribute<OptionalArgumentAttribute>();
                if (optArg != null)
                {
                    var name = optArg.Name;
                    // The action argument is skipped here (current-culture, case-insensitive) and
                    // also in the setupInfo file, so neither file declares it.
                    if (name.Equals(SetupInfo.ActionArgumentName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        continue;
                    }
                    var defaultValue = string.Empty;
                    var assignment = string.Empty;
                    // When an IssAttribute is present it replaces both derived values;
                    // ProxyAuthType, for instance, gets '' and setupInfo.ProxyAuthType.
                    var issOverride = memberInfo.GetCustomAttribute<IssAttribute>();
                    if (issOverride != null)
                    {
                        defaultValue = issOverride.DefaultValue;
                        assignment = issOverride.AssignedValue;
                    }
                    else
                    {
                        defaultValue = GetDefaultValue(memberInfo);
                        assignment = GetAssignedValue(memberInfo);
                    }
                    var lineContent = StringTemplate.Format(Templates.Templates.ExternalParamTemplate, new { Name = name, DefaultValue = defaultValue, AssignedValue = assignment });
                    customArgumentsStringBuilder.AppendLine(lineContent);
                }
            }

            StringBuilder actionContentStringBuilder = new StringBuilder();

            foreach (var actionName in actionNames)
            {
                var lineContent = StringTemplate.Format(Templates.Templates.ExternalActionTemplate, new { Name = actionName });
                actionContentStringBuilder.AppendLine(lineContent);
            }

            // The {tmp}, {app} and {cmd} texts are supplied as template values, so they reach the
            // output literally.
            return StringTemplate.Format(Templates.Templates.ExternalTemplate, new
            {
                Arguments = customArgumentsStringBuilder.ToString(),
                Actions = actionContentStringBuilder.ToString(),
                TmpDirCalculation = "{tmp}",
                AppDirCalculation = "{app}",
                Cmd = "{cmd}"
            });
        }

        private static string GenerateSetupInfoIssFileContent(Type setupInfoType)
        {
            var issConversion = new Dictionary<Type, string>
            {
                { typeof(string), "WideString" },
                { typeof(bool), "Boolean" },
                { typeof(int), "Integer" }
            };

            StringBuilder setupInfoContentStringBuilder = new StringBuilder();
            foreach (var memberInfo in setupInfoType.GetProperties())
            {
                var optArg = memberInfo.GetCustomAttribute<BaseArgumentAttribute>();
                if (optArg != null)
                {
                    var name = optArg.Name;
                    if (name.Equals(SetupInfo.ActionArgumentName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        continue;
                    }
                    // A property type outside the three mapped ones and without an IssAttribute
                    // makes the dictionary lookup throw KeyNotFoundException, which fails the
                    // whole generation. Each output line looks like "    Workspace: WideString;".
                    var issType = memberInfo.GetCustomAttribute<IssAttribute>()?.IssType ?? issConversion[memberInfo.PropertyType];
                    var lineContent = "    " + name + ": " + issType + ";";
                    setupInfoContentStringBuilder.AppendLine(lineContent);
                }
            }

            var setupInfoContent = setupInfoContentStringBuilder.ToString();
            return StringTemplate.Format(Templates.Templates.SetupInfoTemplate, new { Parameters = setupInfoContent });
        }
    }
}
