// Starts the stand-in web service; it listens on http://127.0.0.1:5080 unless --urls says otherwise.
Carrier.ServiceHost.Build(args.Length > 0 ? args : new[] { "--urls", "http://127.0.0.1:5080" }).Run();
