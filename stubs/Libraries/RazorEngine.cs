// Stand-in for RazorEngine: renders Razor templates with a model.
// Razor.Parse(template, model, name) and Engine.Razor.RunCompile(template, name, modelType, model)
// turn the template into C# with System.Web.Razor, compile it with CodeDom into a class derived
// from TemplateBase, and keep one compiled template per name (a changed template text under the
// same name is compiled again). Inside a template Model is dynamic; @expr output is HTML-encoded,
// literal text and Raw(...) are not. Models of types not visible outside their assembly
// (anonymous types, internal classes) are copied into ExpandoObjects so that dynamic member access
// works from the compiled template.
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web.Razor;
using System.Web.Razor.Generator;
using Microsoft.CSharp;
using RazorEngine.Templating;
using RazorEngine.Text;

namespace RazorEngine
{
    public static class Razor
    {
        /// <summary>
        /// Renders the template with the model; the name identifies the compiled template.
        /// </summary>
        public static string Parse(string razorTemplate, object model, string cacheName)
        {
            return Engine.Razor.RunCompile(razorTemplate, cacheName, null, model);
        }
    }

    public static class Engine
    {
        private static readonly IRazorEngineService _razor = new RazorEngineService();

        public static IRazorEngineService Razor => _razor;
    }
}

namespace RazorEngine.Text
{
    /// <summary>
    /// Text that a template writes without HTML-encoding it.
    /// </summary>
    public class RawString
    {
        private readonly string _value;

        public RawString(string value)
        {
            _value = value;
        }

        public override string ToString()
        {
            return _value ?? "";
        }
    }
}

namespace RazorEngine.Templating
{
    public interface IRazorEngineService
    {
        /// <summary>
        /// Compiles the template under the name (or reuses the one compiled before) and renders it
        /// with the model.
        /// </summary>
        string RunCompile(string template, string name, Type modelType = null, object model = null);
    }

    public class TemplateCompilationException : Exception
    {
        public TemplateCompilationException(string message, IList<string> errors)
            : base(message + Environment.NewLine + string.Join(Environment.NewLine, errors))
        {
            Errors = errors;
        }

        public IList<string> Errors { get; }
    }

    /// <summary>
    /// Base class of the compiled templates; the generated Execute writes through these members.
    /// </summary>
    public abstract class TemplateBase
    {
        private StringBuilder _output;

        public dynamic Model { get; set; }

        public abstract void Execute();

        public RawString Raw(object value)
        {
            return new RawString(value?.ToString());
        }

        public void Write(object value)
        {
            _output.Append(Encode(value));
        }

        public void WriteLiteral(string literal)
        {
            _output.Append(literal);
        }

        /// <summary>
        /// Writes an attribute whose value has code in it. The generated code passes the prefix
        /// (e.g. ` href="`) and suffix with their positions, and each part of the value as
        /// ((prefix, position), (value, position), isLiteral). An attribute whose only value is null
        /// or false is left out; true writes the attribute name as its value.
        /// </summary>
        public void WriteAttribute(string name, Tuple<string, int> prefix, Tuple<string, int> suffix, params object[] values)
        {
            var text = new StringBuilder();
            bool wroteValue = false;
            foreach (object part in values)
            {
                string partPrefix;
                object value;
                bool literal;
                if (part is Tuple<Tuple<string, int>, Tuple<object, int>, bool> codePart)
                {
                    partPrefix = codePart.Item1.Item1;
                    value = codePart.Item2.Item1;
                    literal = codePart.Item3;
                }
                else if (part is Tuple<Tuple<string, int>, Tuple<string, int>, bool> literalPart)
                {
                    partPrefix = literalPart.Item1.Item1;
                    value = literalPart.Item2.Item1;
                    literal = literalPart.Item3;
                }
                else
                {
                    throw new ArgumentException("Unexpected attribute value " + part);
                }

                if (value == null || (value is bool b && !b))
                {
                    continue;
                }
                if (value is bool)
                {
                    value = name;
                }
                text.Append(partPrefix);
                text.Append(literal ? value.ToString() : Encode(value));
                wroteValue = true;
            }

            if (wroteValue || values.Length == 0)
            {
                _output.Append(prefix.Item1).Append(text).Append(suffix.Item1);
            }
        }

        internal string Run(object model)
        {
            _output = new StringBuilder();
            Model = model;
            Execute();
            return _output.ToString();
        }

        private static string Encode(object value)
        {
            if (value == null)
            {
                return "";
            }
            if (value is System.Web.IHtmlString html)
            {
                return html.ToHtmlString();
            }
            if (value is RawString)
            {
                return value.ToString();
            }
            return WebUtility.HtmlEncode(value.ToString());
        }
    }

    internal class RazorEngineService : IRazorEngineService
    {
        private readonly ConcurrentDictionary<string, CompiledTemplate> _cache =
            new ConcurrentDictionary<string, CompiledTemplate>();
        private readonly object _compileLock = new object();

        public string RunCompile(string template, string name, Type modelType = null, object model = null)
        {
            if (template == null) throw new ArgumentNullException(nameof(template));

            Type templateType = GetTemplateType(template, name, modelType ?? model?.GetType());
            var instance = (TemplateBase)Activator.CreateInstance(templateType);
            return instance.Run(ModelConverter.ToDynamicModel(model));
        }

        private Type GetTemplateType(string template, string name, Type modelType)
        {
            if (name == null)
            {
                return TemplateCompiler.Compile(template, modelType);
            }

            if (_cache.TryGetValue(name, out CompiledTemplate cached) && cached.Source == template)
            {
                return cached.Type;
            }

            lock (_compileLock)
            {
                if (_cache.TryGetValue(name, out cached) && cached.Source == template)
                {
                    return cached.Type;
                }
                var compiled = new CompiledTemplate(template, TemplateCompiler.Compile(template, modelType));
                _cache[name] = compiled;
                return compiled.Type;
            }
        }

        private class CompiledTemplate
        {
            public CompiledTemplate(string source, Type type)
            {
                Source = source;
                Type = type;
            }

            public string Source { get; }

            public Type Type { get; }
        }
    }

    internal static class TemplateCompiler
    {
        private const string Namespace = "RazorEngine.Dynamic";

        public static Type Compile(string template, Type modelType)
        {
            string className = "Template_" + Guid.NewGuid().ToString("N");

            var host = new RazorEngineHost(new CSharpRazorCodeLanguage())
            {
                DefaultBaseClass = typeof(TemplateBase).FullName,
                DefaultClassName = className,
                DefaultNamespace = Namespace,
                GeneratedClassContext = new GeneratedClassContext("Execute", "Write", "WriteLiteral")
                {
                    WriteAttributeMethodName = "WriteAttribute"
                }
            };
            host.NamespaceImports.Add("System");
            host.NamespaceImports.Add("System.Collections.Generic");
            host.NamespaceImports.Add("System.Linq");

            GeneratorResults generated;
            using (var reader = new StringReader(template))
            {
                generated = new RazorTemplateEngine(host).GenerateCode(reader);
            }
            if (!generated.Success)
            {
                throw new TemplateCompilationException(
                    "The template could not be parsed.",
                    generated.ParserErrors.Select(e => e.Location + ": " + e.Message).ToList());
            }

            var parameters = new CompilerParameters
            {
                GenerateInMemory = true,
                GenerateExecutable = false,
                IncludeDebugInformation = false
            };
            foreach (string reference in References(modelType))
            {
                parameters.ReferencedAssemblies.Add(reference);
            }

            CompilerResults results;
            using (var provider = new CSharpCodeProvider())
            {
                results = provider.CompileAssemblyFromDom(parameters, generated.GeneratedCode);
            }
            List<string> errors = results.Errors.Cast<CompilerError>()
                .Where(e => !e.IsWarning)
                .Select(e => "(" + e.Line + "," + e.Column + ") " + e.ErrorNumber + ": " + e.ErrorText)
                .ToList();
            if (errors.Count > 0)
            {
                throw new TemplateCompilationException("The template could not be compiled.", errors);
            }

            return results.CompiledAssembly.GetType(Namespace + "." + className, true);
        }

        private static IEnumerable<string> References(Type modelType)
        {
            var assemblies = new List<Assembly>
            {
                typeof(object).Assembly,
                typeof(Uri).Assembly,
                typeof(Enumerable).Assembly,
                typeof(Microsoft.CSharp.RuntimeBinder.Binder).Assembly,
                typeof(TemplateBase).Assembly
            };
            if (modelType != null && modelType.IsVisible)
            {
                assemblies.Add(modelType.Assembly);
            }
            return assemblies
                .Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location))
                .Select(a => a.Location)
                .Distinct(StringComparer.OrdinalIgnoreCase);
        }
    }

    internal static class ModelConverter
    {
        /// <summary>
        /// Returns the model as it is when its type is visible to the compiled template, else a
        /// copy made of ExpandoObjects (for objects) and lists (for sequences).
        /// </summary>
        public static object ToDynamicModel(object value)
        {
            if (value == null || value.GetType().IsVisible)
            {
                return value;
            }

            if (value is IEnumerable sequence && !(value is string))
            {
                return sequence.Cast<object>().Select(ToDynamicModel).ToList();
            }

            IDictionary<string, object> expando = new ExpandoObject();
            foreach (PropertyInfo property in value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length == 0)
                {
                    expando[property.Name] = ToDynamicModel(property.GetValue(value));
                }
            }
            return expando;
        }
    }
}
