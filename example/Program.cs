/*
 * Sets up the shared persistence helper and prints three of its paths. It then writes, reads back
 * and deletes a string setting, and round-trips a serialized list under one key. Finally it lists
 * the chart templates of the folder named by the one argument, and the experts read through the
 * helper. The helper has to be built first, because every step except the template listing reaches
 * it through PersistenceHelper.Instance.
 */
namespace Security.Example
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using DALTAVO.Core.MetaStock.Model.Charting;
    using DALTAVO.Core.PersistenceHelper;
    using DALTAVO.Infrastructure.FileRepository;

    /// <summary>
    /// Joins both parts as a caller does and runs each of their jobs once, on the folder of
    /// templates that it is given.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Key, beneath the default space, that the example writes under.
        /// </summary>
        private const string Key = "Example";

        public static int Main(string[] args)
        {
            // Exactly one argument, the template folder, is needed; any other count prints the
            // usage line and exits with code 1.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: Example.exe <folder of templates>");
                return 1;
            }

            // The new object is not kept; the next line reads the helper back through Instance, so
            // this construction has to come before any use of the helper.
            new PersistenceHelper(new RegistryPersistence(new PersistenceConstants()));
            var helper = PersistenceHelper.Instance;

            Console.WriteLine("Program folder: " + helper.Constants.ExecutableDirectory);
            Console.WriteLine("Formula folder: " + helper.Constants.FormulaDirectory);
            Console.WriteLine("Experts file: " + helper.Constants.ExpertsFullPath);

            helper.WriteDefaultString(Key, "Greeting", "hello");
            Console.WriteLine("Setting read back: " + helper.ReadDefaultString(Key, "Greeting", "(none)"));
            helper.DeleteValueFromDefaultLocation(Key, "Greeting");
            Console.WriteLine("Setting after delete: " + helper.ReadDefaultString(Key, "Greeting", "(none)"));

            helper.WriteObjectToBytes(Key, "Object", new List<string> { "one", "two", "three" });
            Console.WriteLine("Object read back: " + string.Join(", ", helper.ReadObjectFromBytes(Key, "Object", new List<string>())));

            Console.WriteLine("Templates:");
            var templates = new ChartTemplateDefaultRepository(new ChartTemplateRepositoryConfig(args[0]));
            foreach (var template in templates.GetAllContent())
            {
                // The built-in template has a null key, so it is matched by reference and printed
                // as a label instead of its key.
                Console.WriteLine("  " + (template == ChartTemplate.Default ? "(default)" : template.Key));
            }

            var experts = new ExpertMetadataReader(helper).GetAllContent().ToList();
            Console.WriteLine("Experts: " + experts.Count);
            foreach (var expert in experts)
            {
                Console.WriteLine("  " + expert.Key + " " + expert.Name);
            }

            return 0;
        }
    }
}
