// The browser side of ChatInput: the Enter-sends preference and the composer's draft in localStorage.

/** Enter sends where the primary pointer is fine (a mouse); on a touch screen it makes a new line. */
export function enterSends() {
    return !window.matchMedia('(pointer: coarse)').matches;
}

export function loadDraft(key) {
    return localStorage.getItem(key);
}

export function saveDraft(key, value) {
    localStorage.setItem(key, value);
}

export function clearDraft(key) {
    localStorage.removeItem(key);
}

// Enter-to-send is handled here too, as the key goes down and before Blazor reads the box: the newline stays
// out and a box with text to send empties at once, so what is typed next is kept however long the send takes.
// Blank text stays, as ChatInput neither sends nor clears it. ChatInput marks the composer when Enter sends and
// sends the text it already holds.
document.addEventListener('keydown', e => {
    if (e.key === 'Enter' && !e.shiftKey && e.target.matches?.('[data-chat-composer][data-chat-enter-sends]')) {
        e.preventDefault();
        if (e.target.value.trim()) e.target.value = '';
    }
}, true);
