/*
 * LlmService against the local Gemini stand-in, as the forms call it: summaries, fenced HTML
 * letters, and the message a rejected API key turns into.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DAFTAR_AI.Services;
using Xunit;

namespace DAFTAR_AI.Tests
{
    public class LlmServiceTests
    {
        [Fact]
        public async Task GenerateSummaryAsync_ReturnsTheFirstSentencesOfTheText()
        {
            string summary = await new LlmService(TestData.GeminiKey).GenerateSummaryAsync(
                "The council met on Monday.  It approved the budget.\nWork starts in May. Costs are shared.");

            // Of four sentences, the first three come back joined by single spaces; the double
            // space and the newline are gone and "Costs are shared." is dropped.
            Assert.Equal("The council met on Monday. It approved the budget. Work starts in May.", summary);
        }

        [Fact]
        public async Task GenerateLetterAsync_ReturnsAFencedHtmlLetterFromTheInstructionsAndReferences()
        {
            string letter = await new LlmService(TestData.GeminiKey).GenerateLetterAsync(
                "Write a formal reply letter as a complete HTML document.", "We will attend the meeting on 5 May.",
                "Subject: Annual audit\nSummary: The auditor asks for a meeting.", null,
                new List<string> { "Audit plan for the branches" });

            // The letter comes back still inside a ```html fence; the letter form removes it
            // before saving.
            Assert.StartsWith("```html\n<!DOCTYPE html>", letter);
            Assert.Contains("Subject: Re: Annual audit", letter);
            Assert.Contains("We will attend the meeting on 5 May.", letter);
            Assert.Contains("Audit plan for the branches", letter);
        }

        [Fact]
        public async Task AWrongKeyReturnsTheInvalidApiKeyMessage()
        {
            string result = await new LlmService("wrong-key").GenerateSummaryAsync("Some text.");

            // A rejected key produces a message string rather than an exception, and the forms
            // show that string to the user.
            Assert.Equal("Error: Invalid API key. Please check your API key in Settings.", result);
        }
    }
}
