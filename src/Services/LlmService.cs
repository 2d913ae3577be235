/*
 * Builds prompts for document summaries and letter drafts, sends them to the Gemini
 * generateContent endpoint over HTTP, and returns the model's reply text. The constructor reads
 * the default model and the allowed model list from the application settings once. Both public
 * generators then pass their prompt to CallLlmApiAsync, which checks the model and key, posts the
 * JSON request and extracts the first candidate's text. Failures are never thrown to callers:
 * every path returns a string and logs the problem. Replies that look like HTML documents are
 * prefixed with an html code fence.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace DAFTAR_AI.Services
{
    public class LlmService
    {
        private readonly HttpClient httpClient;
        /// <summary>
        /// Stored as given, even when null or empty; an empty key is only rejected at request time
        /// in CallLlmApiAsync.
        /// </summary>
        private readonly string apiKey;
        private readonly string defaultModel;
        /// <summary>
        /// Base address of the models endpoint, from the LlmApiUrl setting.
        /// </summary>
        private readonly string apiBaseUrl;
        /// <summary>
        /// A requested model must equal one of these entries character for character to be used.
        /// </summary>
        private readonly string[] availableModels;
        
        /// <summary>
        /// A missing key only logs a warning, so construction succeeds and the missing key shows up
        /// as an error message on the first call.
        /// </summary>
        public LlmService(string apiKey)
        {
            // Validate API key
            if (string.IsNullOrEmpty(apiKey))
            {
                Utilities.Logger.Log("Warning: API key is null or empty", Utilities.Logger.LogLevel.Warning);
            }
            else
            {
                // Only the key's length is logged, never its value.
                Utilities.Logger.Log($"API key provided (length: {apiKey.Length})", Utilities.Logger.LogLevel.Info);
            }
            
            this.apiKey = apiKey;
            httpClient = new HttpClient();
            // The fallback applies only when the setting is absent, and the value is not checked
            // against the available list.
            defaultModel = ConfigurationManager.AppSettings["DefaultLlmModel"] ?? "gemini-2.0-flash";
            apiBaseUrl = ConfigurationManager.AppSettings["LlmApiUrl"] ?? "https://generativelanguage.googleapis.com/v1beta/models/";
            
            string modelsStr = ConfigurationManager.AppSettings["AvailableLlmModels"] ?? 
                "gemini-2.0-flash,gemini-2.5-flash-preview-04-17,gemini-2.5-pro-preview-03-25";
            // Example: the fallback string splits into three entries, one per listed model.
            availableModels = modelsStr.Split(',');
            
            Utilities.Logger.Log($"LLM Service initialized with default model: {defaultModel}", Utilities.Logger.LogLevel.Info);
        }
        
        public string[] GetAvailableModels()
        {
            // The same array instance is returned, so a caller that changes its elements also
            // changes which models CallLlmApiAsync accepts.
            return availableModels;
        }
        
        public string GetDefaultModel()
        {
            return defaultModel;
        }
        
        /// <summary>
        /// A null model selects the configured default, and any exception becomes an "Error
        /// generating summary" string instead of propagating.
        /// </summary>
        public async Task<string> GenerateSummaryAsync(string text, string model = null)
        {
            try
            {
                string prompt = "Please provide a concise summary (maximum 2-3 sentences) of the following document:\n\n" + text;
                return await CallLlmApiAsync(prompt, model ?? defaultModel);
            }
            catch (Exception ex)
            {
                Utilities.Logger.Log($"Error generating summary: {ex.Message}", Utilities.Logger.LogLevel.Error);
                return $"Error generating summary: {ex.Message}";
            }
        }
        
        /// <summary>
        /// Assembles one prompt in a fixed order: system instructions, user instructions, primary
        /// reference, then any numbered extra references, with blank lines between them.
        /// </summary>
        public async Task<string> GenerateLetterAsync(string systemInstructions, string userInstructions, 
            string referenceText, string model = null, List<string> additionalReferences = null)
        {
            try
            {
                // Craft the prompt with all inputs
                StringBuilder promptBuilder = new StringBuilder();
                promptBuilder.AppendLine(systemInstructions);
                promptBuilder.AppendLine();
                promptBuilder.AppendLine("User Instructions: " + userInstructions);
                promptBuilder.AppendLine();
                promptBuilder.AppendLine("Primary Reference Material: " + referenceText);
                
                // Add additional references if provided
                if (additionalReferences != null && additionalReferences.Count > 0)
                {
                    promptBuilder.AppendLine();
                    promptBuilder.AppendLine("Additional Reference Materials:");
                    for (int i = 0; i < additionalReferences.Count; i++)
                    {
                        // Numbering starts at 1, so two references produce "--- Reference 1 ---"
                        // and "--- Reference 2 ---", each followed by its text and a blank line.
                        promptBuilder.AppendLine($"--- Reference {i+1} ---");
                        promptBuilder.AppendLine(additionalReferences[i]);
                        promptBuilder.AppendLine();
                    }
                }
                
                return await CallLlmApiAsync(promptBuilder.ToString(), model ?? defaultModel);
            }
            catch (Exception ex)
            {
                Utilities.Logger.Log($"Error generating letter: {ex.Message}", Utilities.Logger.LogLevel.Error);
                return $"Error generating letter: {ex.Message}";
            }
        }
        
        /// <summary>
        /// Returns the reply text on success and an explanatory string on every failure, so callers
        /// can tell errors apart only by inspecting the text.
        /// </summary>
        private async Task<string> CallLlmApiAsync(string prompt, string model)
        {
            try
            {
                // Validate model choice
                if (Array.IndexOf(availableModels, model) == -1)
                {
                    Utilities.Logger.Log($"Invalid model: {model}. Using default: {defaultModel}", Utilities.Logger.LogLevel.Warning);
                    model = defaultModel;
                }
                
                // Use the exact URL format from Gemini documentation
                string apiUrl = $"{apiBaseUrl}{model}:generateContent?key={apiKey}";
                
                // Log the URL for debugging (with redacted API key)
                Utilities.Logger.Log($"API URL: {apiBaseUrl}{model}:generateContent?key=<API_KEY>", Utilities.Logger.LogLevel.Info);
                
                // Check for empty API key
                if (string.IsNullOrEmpty(apiKey))
                {
                    Utilities.Logger.Log("API key is empty or null", Utilities.Logger.LogLevel.Error);
                    return "Error: API key is not set. Please set your API key in Settings.";
                }
                
                // Format request based on the latest Gemini API documentation
                var requestBody = new
                {
                    contents = new[] 
                    {
                        new 
                        { 
                            parts = new[] 
                            { 
                                new { text = prompt }
                            }
                        }
                    }
                };
                
                string jsonRequest = JsonConvert.SerializeObject(requestBody);
                Utilities.Logger.Log($"Request payload size: {jsonRequest.Length} characters", Utilities.Logger.LogLevel.Info);
                
                StringContent content = new StringContent(jsonRequest, Encoding.UTF8, "application/json");
                
                Utilities.Logger.Log($"Calling Gemini API with model: {model}", Utilities.Logger.LogLevel.Info);
                // No timeout is set here, so HttpClient's default of 100 seconds applies; a
                // timeout or network failure throws and the outer catch turns it into a message.
                HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);
                
                if (response.IsSuccessStatusCode)
                {
                    string responseJson = await response.Content.ReadAsStringAsync();
                    
                    // Parse the JSON response - updated for the latest Gemini API format
                    dynamic responseObj = JsonConvert.DeserializeObject(responseJson);
                    
                    // Extract the text from the response
                    string generatedText = "";
                    try
                    {
                        // Official Gemini API response format
                        generatedText = responseObj.candidates[0].content.parts[0].text;
                    }
                    catch (Exception ex)
                    {
                        Utilities.Logger.Log($"Error parsing LLM response: {ex.Message}", Utilities.Logger.LogLevel.Error);
                        Utilities.Logger.Log($"Response JSON: {responseJson}", Utilities.Logger.LogLevel.Debug);
                        
                        // Fallback parsing for different response structures
                        try
                        {
                            // The fallback tries the nested path, then a text member on the first
                            // candidate, then a top-level text member; if none exists, the reply
                            // is reported as an error below.
                            if (responseObj.candidates != null && responseObj.candidates.Count > 0)
                            {
                                if (responseObj.candidates[0].content != null &&
                                    responseObj.candidates[0].content.parts != null &&
                                    responseObj.candidates[0].content.parts.Count > 0)
                                {
                                    generatedText = responseObj.candidates[0].content.parts[0].text;
                                }
                                else if (responseObj.candidates[0].text != null)
                                {
                                    generatedText = responseObj.candidates[0].text;
                                }
                            }
                            else if (responseObj.text != null)
                            {
                                generatedText = responseObj.text;
                            }
                        }
                        catch
                        {
                            // Left to the check below, which reports the reply as an error.
                        }
                        
                        // A reply without text, such as a blocked prompt, is an error for the caller.
                        if (string.IsNullOrEmpty(generatedText))
                        {
                            return "Error: Unable to parse the LLM response. Please enter a summary manually.";
                        }
                    }
                    
                    Utilities.Logger.Log("LLM API call successful", Utilities.Logger.LogLevel.Info);
                    
                    // Process the HTML response to ensure it's properly formatted
                    string processedResponse = generatedText.Trim();
                    
                    // A reply that is already fenced, such as one beginning "```html", is returned
                    // trimmed and unchanged; "html" may appear anywhere in the text for this test.
                    if (processedResponse.StartsWith("```") && processedResponse.Contains("html"))
                    {
                        Utilities.Logger.Log("Response already contains HTML code block marker", Utilities.Logger.LogLevel.Info);
                        return processedResponse;
                    }
                    
                    // Check if the response contains HTML markers and add them if needed
                    if (processedResponse.StartsWith("<"))
                    {
                        // This looks like raw HTML without the code block marker
                        if (processedResponse.Contains("<html") || 
                            processedResponse.Contains("<!DOCTYPE") || 
                            processedResponse.Contains("<body") || 
                            processedResponse.Contains("<head"))
                        {
                            Utilities.Logger.Log("Adding HTML code block marker to response", Utilities.Logger.LogLevel.Info);
                            return "```html\n" + processedResponse;
                        }
                    }
                    
                    // Try to detect if HTML is embedded in the response but without markers
                    int htmlStart = processedResponse.IndexOf("<!DOCTYPE html>");
                    if (htmlStart == -1)
                        htmlStart = processedResponse.IndexOf("<html");
                    if (htmlStart == -1)
                        htmlStart = processedResponse.IndexOf("<body");
                    
                    // Index 0 is excluded because replies that start with these markers were
                    // handled above. Example: for "Here is your letter:\n<html>...", <html is
                    // found at 21, so the 21 lead-in characters are dropped and the rest is
                    // fenced.
                    if (htmlStart > 0)
                    {
                        // There's HTML content after some text, let's extract it
                        Utilities.Logger.Log("Found HTML content after some text, extracting and adding code block marker", Utilities.Logger.LogLevel.Info);
                        string htmlContent = processedResponse.Substring(htmlStart);
                        return "```html\n" + htmlContent;
                    }
                    
                    // When no HTML handling applies, the text is returned as received, untrimmed.
                    return generatedText;
                }
                else
                {
                    // The body is read before classifying the error because key problems are
                    // recognised by its wording.
                    string errorContent = await response.Content.ReadAsStringAsync();
                    Utilities.Logger.Log($"LLM API error: {response.StatusCode} - {errorContent}", Utilities.Logger.LogLevel.Error);
                    
                    // Check for common API key issues
                    if (errorContent.Contains("API_KEY_INVALID") || errorContent.Contains("API key not valid"))
                    {
                        Utilities.Logger.Log("Invalid API key detected. Please check your API key in Settings.", Utilities.Logger.LogLevel.Error);
                        return "Error: Invalid API key. Please check your API key in Settings.";
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        return "Error: Unauthorized. Please check your API key in Settings.";
                    }
                    else
                    {
                        // Any other failure passes the status name and raw body through to the
                        // caller.
                        return $"Error: {response.StatusCode} - {errorContent}";
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches network errors, timeouts and any failure outside the inner parse
                // handler, and returns them as text instead of throwing.
                Utilities.Logger.Log($"Error calling LLM API: {ex.Message}", Utilities.Logger.LogLevel.Error);
                return $"Error calling LLM API: {ex.Message}";
            }
        }
    }
}
