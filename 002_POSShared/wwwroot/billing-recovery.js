// Pending requests kept in localStorage until the server confirms them, one list per scope
// (tenant, user type and user). read returns the oldest; save refuses to replace a saved request
// with different contents under the same id.
const key = scope => `pos.recovery.${scope}`;
const load = scope => JSON.parse(localStorage.getItem(key(scope)) ?? '[]');
const idOf = command => String(command.id ?? command.Id);

export function read(scope) {
    const commands = load(scope);
    return commands.length === 0 ? null : commands[0];
}

export function save(scope, command) {
    const commands = load(scope);
    const existing = commands.find(c => idOf(c) === idOf(command));
    if (existing) {
        if (JSON.stringify(existing) !== JSON.stringify(command))
            throw new Error('The saved request cannot be replaced with different contents. Recover the original request.');
        return;
    }
    commands.push(command);
    localStorage.setItem(key(scope), JSON.stringify(commands));
}

export function remove(scope, commandId) {
    const commands = load(scope).filter(c => idOf(c) !== String(commandId));
    if (commands.length === 0) localStorage.removeItem(key(scope));
    else localStorage.setItem(key(scope), JSON.stringify(commands));
}
