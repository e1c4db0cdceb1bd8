/*
 * Does the host's part and no more: creates the platform, prints the steps and items it declared,
 * applies the step and key=value pairs given on the command line (Evaluate, or Save with --save),
 * prints the errors per field and the step's values as they are afterwards, then disposes the
 * platform.
 * Usage: Example [--save] [stepId key=value ...]
 */
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.SDK.SmartThings.Platform;
using System;
using System.Collections.Generic;
using System.Linq;

public static class Program
{
    public static void Main(string[] args)
    {
        var platform = new Platform(new DriverControllerCreationArgs(), new DriverImplementationResources());
        DataDrivenConfigurationController controller = platform.ConfigurationController;
        ConfigurationDefinition definition = controller.Args.Definition;
        foreach (string step in definition.Steps)
            print(definition, step);

        bool save = args.Contains("--save");
        string[] rest = args.Where(a => a != "--save").ToArray();
        if (rest.Length > 0)
        {
            var values = new Dictionary<string, DriverEntityValue?>();
            foreach (string pair in rest.Skip(1))
            {
                string key = pair.Split('=')[0];
                string text = pair.Substring(key.Length + 1);
                // A check box takes true or false; every other item takes the text as it is.
                bool isBoolean = definition.Items.Any(i => i.Key == key && i.Kind == ConfigurationItemKind.Boolean);
                values[key] = new DriverEntityValue(isBoolean ? bool.Parse(text) : text);
            }
            var action = save ? DataDrivenConfigurationController.ApplyConfigurationAction.Save : DataDrivenConfigurationController.ApplyConfigurationAction.Evaluate;
            Console.WriteLine(action + " " + rest[0]);
            ConfigurationItemErrors errors = controller.ApplyConfiguration(action, rest[0], values);
            if (errors == null || errors.Errors.Count == 0)
                Console.WriteLine("no errors");
            else
                foreach (KeyValuePair<string, string> error in errors.Errors)
                    Console.WriteLine("error " + error.Key + ": " + error.Value);
            print(definition, rest[0]);
        }
        platform.Dispose();
    }

    private static void print(ConfigurationDefinition definition, string step)
    {
        Console.WriteLine("step " + step);
        foreach (ConfigurationItem item in definition.Items.Where(i => i.StepId == step))
            Console.WriteLine("  " + item.Key + " (" + (item.Label ?? "hidden") + ") = " + item.Value?.Value);
    }
}
