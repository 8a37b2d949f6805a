/*
 * Stand-in for the one Windows kernel32 call the launcher makes, WritePrivateProfileString: plain
 * replacement so the project's code runs on Linux; not the real Windows library. It writes the
 * INI file as Windows does: the file is made when missing (its folder must exist), the section
 * is appended when missing, and the key's line is replaced, or added at the end of its section.
 * Section and key names match without regard to case or surrounding blanks; new lines end in
 * CR LF. The launcher always passes a key and a value, so the null forms (delete a section or a
 * key) are not rebuilt.
 *
 * Marshalling on Linux: the strings are UTF-8 const char *, and the C# long result is a C long.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Whether the text from start to end, less blanks at both ends, is the name. */
static int SameName(const char *start, const char *end, const char *name)
{
    while (start < end && isspace((unsigned char)*start))
    {
        start++;
    }
    while (end > start && isspace((unsigned char)end[-1]))
    {
        end--;
    }
    return (size_t)(end - start) == strlen(name) && strncasecmp(start, name, end - start) == 0;
}

/* The whole file as a string, or "" when it does not exist yet. */
static char *ReadAll(const char *path, size_t *length)
{
    FILE *file = fopen(path, "rb");
    char *text;
    *length = 0;
    if (file == NULL)
    {
        return strdup("");
    }
    fseek(file, 0, SEEK_END);
    *length = (size_t)ftell(file);
    fseek(file, 0, SEEK_SET);
    text = (char *)malloc(*length + 1);
    *length = fread(text, 1, *length, file);
    text[*length] = '\0';
    fclose(file);
    return text;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *filePath)
{
    size_t length;
    char *text = ReadAll(filePath, &length);
    char *line = text;
    char *inSection = NULL;   /* the first line after the section's header, once found */
    char *insertAt = NULL;    /* where a new key line goes: after the section's last non-blank line */
    char *keyLine = NULL;
    char *keyEnd = NULL;
    FILE *file;

    while (*line != '\0' && keyLine == NULL)
    {
        char *end = strchr(line, '\n');
        char *next = end != NULL ? end + 1 : line + strlen(line);
        char *content = line;
        char *contentEnd = end != NULL ? end : next;
        if (contentEnd > line && contentEnd[-1] == '\r')
        {
            contentEnd--;
        }
        while (content < contentEnd && isspace((unsigned char)*content))
        {
            content++;
        }
        if (content < contentEnd && *content == '[')
        {
            char *close = memchr(content, ']', contentEnd - content);
            if (inSection != NULL)
            {
                break;
            }
            if (close != NULL && SameName(content + 1, close, section))
            {
                inSection = next;
                insertAt = next;
            }
        }
        else if (inSection != NULL && content < contentEnd)
        {
            char *equals = memchr(content, '=', contentEnd - content);
            if (equals != NULL && SameName(content, equals, key))
            {
                keyLine = line;
                keyEnd = next;
            }
            insertAt = next;
        }
        line = next;
    }

    file = fopen(filePath, "wb");
    if (file == NULL)
    {
        free(text);
        return 0;
    }
    if (keyLine != NULL)
    {
        fwrite(text, 1, keyLine - text, file);
        fprintf(file, "%s=%s\r\n", key, value);
        fputs(keyEnd, file);
    }
    else if (inSection != NULL)
    {
        fwrite(text, 1, insertAt - text, file);
        if (insertAt > text && insertAt[-1] != '\n')
        {
            fputs("\r\n", file);
        }
        fprintf(file, "%s=%s\r\n", key, value);
        fputs(insertAt, file);
    }
    else
    {
        fputs(text, file);
        if (length > 0 && text[length - 1] != '\n')
        {
            fputs("\r\n", file);
        }
        fprintf(file, "[%s]\r\n%s=%s\r\n", section, key, value);
    }
    fclose(file);
    free(text);
    return 1;
}
