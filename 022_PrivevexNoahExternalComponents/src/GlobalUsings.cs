// The view model base lives in 004; the blob and XML writers are shared with the action converters of 013.
global using BusinessSystemExternalControlsLibrary;
global using Privevex.Noah.ExternalComponents;
global using Privevex.Velnelin.ExternalComponents;
global using BlobWriter = Privevex.Noah.ActionConverters.Utility.BlobWriter;
global using NoahXmlWriter = Privevex.Noah.ActionConverters.Utility.NoahXmlWriter;
global using NoahXmlReader = Privevex.Noah.ActionConverters.Utility.NoahXmlReader;
